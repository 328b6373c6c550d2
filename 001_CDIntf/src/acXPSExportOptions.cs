namespace CDIntf
{
	/// <summary>
	/// Export options for the ExportToXPS() method.
	/// </summary>
	public enum acXPSExportOptions
	{
        /// <summary>
        ///  No options for export to xps
        /// </summary>
        acXPSExportOptionsNone = 0
	}
}
