namespace CDIntf
{
	/// <summary>
	/// Export options for the ExportToJPEG() method.
	/// </summary>
	public enum acJpegExportOptions
	{
        /// <summary>
        ///  Minimal compression and quality checking
        /// </summary>
        acJpegExportOptionsDefault = 0,
        /// <summary>
        ///  Lowest compression and quality settings
        /// </summary>
        acJPegExportOptionsLow = (3|(150<<16)),
        /// <summary>
        ///  Some compression with balance of quality and perforamnce
        /// </summary>
        acJpegExportOptionsMedium = (7|(300<<16)),
        /// <summary>
        ///  High quality and compression values
        /// </summary>
        acJPegExportOptionsHigh = (9|(600<<16))

	}
}
