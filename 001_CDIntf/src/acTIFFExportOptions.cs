namespace CDIntf
{
	/// <summary>
	/// Export options for the ExportToTIFF() method.
	/// </summary>
	public enum acTIFFExportOptions
	{
        /// <summary>
        /// Lowest performance and best results
        /// </summary>
        acTiffExportOptionsDefault = (10|(200<<16)),
        /// <summary>
        ///  Lowest CCITT compression
        /// </summary>
        acTiffExportOptionsCCITTLow = (10|(150<<16)),
        /// <summary>
        ///  Standard CCITT compression
        /// </summary>
        acTiffExportOptionsCCITTMedium = (10|(300<<16)),
        /// <summary>
        ///  High compression and quality
        /// </summary>
        acTiffExportOptionsCCITTHigh = (10|(600<<16))
	}
}
