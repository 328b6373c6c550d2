using System;

namespace CDIntf
{
	/// <summary>
	/// Export options for the ExportToHTML() method.
	/// </summary>
	public enum acHtmlExportOptions
	{
        /// <summary>
        /// Layers to HTML with Z-Ordering. This method may not work in all browsers.
        /// </summary>
        acHtmlExportOptionsLayers = 1,
        /// <summary>
        /// Single Page Retaining Text
        /// </summary>
        acHtmlExportOptionsSinglePage = 2,
        /// <summary>
        /// Multiple Pages Retaining Text
        /// </summary>
        acHtmlExportOptionsMultiplePages = 3,
        /// <summary>
        /// Multiple Pages with Vector Graphics and No Text
        /// </summary>
        acHtmlExportOptionsVectorGraphics = 4,
        /// <summary>
        /// Force All Images to Jpeg
        /// </summary>
        acHtmlExportOptionsForceImagesToJpg = 8,
        /// <summary>
        /// Force All Images to Png
        /// </summary>
        acHtmlExportOptionsForceImagesToPng = 0x10
	}
}
