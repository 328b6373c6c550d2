namespace CDIntf
{
	/// <summary>
	/// Export options for the ExportToHTML5() method.
	/// </summary>
    public enum acHTML5ExportOptions
    {
        /// <summary>
        /// Header information for the pages
        /// </summary>
        acHtml5ExportOptionsIncludeHeader = 0x1,
        /// <summary>
        /// Embed vector graphics as png files
        /// </summary>
        acHtml5ExportOptionsEmbedImages = 0x2,
        /// <summary>
        /// apply UTF-8 encoding for HTML5 page
        /// </summary>
        acHtml5ExportOptionsUTF8Encoding = 0x4,
        /// <summary>
        /// apply UTF-16 encoding for HTML5 page
        /// </summary>
        acHtml5ExportOptionsUTF16Encoding = 0x8,
        /// <summary>
        /// Default options
        /// </summary>
        acHtml5ExportOptionsDefault = (acHtml5ExportOptionsIncludeHeader | acHtml5ExportOptionsEmbedImages | acHtml5ExportOptionsUTF8Encoding) 
    }
}
