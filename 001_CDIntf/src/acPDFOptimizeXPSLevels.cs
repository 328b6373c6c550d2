namespace CDIntf
{
	/// <summary>
	/// Optimization levels for the ExportToXPS() method.
	/// </summary>
	public enum acPDFOptimizeXPSLevels
	{
        /// <summary>
        /// Export XPS and do not optimize the output
        /// </summary>
        acNoOptimization = 0,
        /// <summary>
        /// Export XPS as lines
        /// </summary>
        acLineOptimization = 1,
        /// <summary>
        /// Export XPS as Paragraphs
        /// </summary>
        acParagraphOptimization = 2,
        /// <summary>
        /// Export XPS as Tables
        /// </summary>
        acTableOptimization = 3
	}
}
