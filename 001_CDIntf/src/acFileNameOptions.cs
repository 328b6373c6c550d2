namespace CDIntf
{
	/// <summary>
	/// Options for the OpenForPrinting method.
	/// </summary>
	public enum acFileNameOptions : uint
	{
		/// <summary>
		/// Does not display Save As dialog box and instead overwrites file
		/// </summary>
		acNoPrompt				     = 0x00000001,

		/// <summary>
		/// Does not display Save As dialog box but uses the filename for the file created
		/// </summary>
		acUseFileName			     = 0x00000002,

		/// <summary>
		/// Appends page ranges to final PDF file name -- auto-appends PDF extensions
		/// </summary>
		acConcatenate			     = 0x00000004,

		/// <summary>
		/// Turns off compression during PDF creation -- useful to increase speed of PDF production
		/// </summary>
		acDisableCompression		 = 0x00000008,

		/// <summary>
		/// Forces all fonts to embed in the PDF file.  Depricated acEmbedLicensedFonts.
		/// </summary>
		acEmbedFonts				 = 0x00000010,

		/// <summary>
		/// When using a PDF Compose Printer, will broadcast a WM_COMMAND to all top level windows
		/// </summary>
		acBroadcastMessages          = 0x00000020,

		/// <summary>
		/// Prints the page count, filename, page number, or text on each page for debugging or security purposes
		/// </summary>
		acPrintWatermark			 = 0x00000040,

		/// <summary>
		/// Uses Microsofts RDO APIs to call Adobe's multilingual routines for doublebyte fonts
		/// </summary>
		acMultilingualSupport		 = 0x00000080,

		/// <summary>
		/// Applies basic PDF encryption to the document
		/// </summary>
		acEncryptDocument            = 0x00000100,

		/// <summary>
		/// Guarantees that ALL fonts in the PDF file are embedded
		/// </summary>
		acFullEmbed                  = 0x00000200,

		/// <summary>
		/// Uses the TCP/IP port as opposed to Named Pipes from the monitor
		/// </summary>
		acUseTcpIpServer			 = 0x00000400,

		/// <summary>
		/// Launches the default mail client with the file as an attachment
		/// </summary>
		acSendByEmail			     = 0x00000800,

		/// <summary>
		/// Launches the "Do you want to overwrite" dialog when the file already exists
		/// </summary>
		acConfirmOverwrite		     = 0x00001000,

		/// <summary>
		/// Appends the PDFwrites output to the output file
		/// </summary>
		acAppendExisting             = 0x00002000,

		/// <summary>
		/// Adds the current date and time to the PDF output before printing or saving
		/// </summary>
		acAddDateTime			     = 0x00003000,

		/// <summary>
		/// Adds the Id number to the PDF output before saving
		/// </summary>
		acAddIdNumber			     = 0x00004000,


		/// <summary>
		/// Linearizes the output file optimizing it for the web
		/// </summary>
		acLinearizeForWeb		     = 0x00008000,

		/// <summary>
		/// Enables post processing of the PDF saved file
		/// </summary>
		acPostProcessing             = 0x00010000,

		/// <summary>
		/// Sets the optimization level to low
		/// </summary>
		acQualityLevelLow            = 0x00020000,

		/// <summary>
		/// Sets the optimization level to medium
		/// </summary>
		acQualityLevelMedium         = 0x00040000,

		/// <summary>
		/// Sets the optimization level to high
		/// </summary>
		acQualityLevelHigh           = 0x00060000,

		/// <summary>
		/// Converts 256 colors to grayscale
		/// </summary>
		acColors2GrayScale           = 0x00080000,

		/// <summary>
		/// Converts Bookmarks to hyperlinks
		/// </summary>
		acConvertHyperlinks          = 0x00100000,

		/// <summary>
		/// Embeds the standard 14 fonts rather than using fonts on the end users system
		/// </summary>
		acEmbedStandardFonts		 = 0x00200000,

		/// <summary>
		/// Embeds fonts in the PDF file with licensed fonts
		/// </summary>
		acEmbedLicensedFonts		 = 0x00400000,

		/// <summary>
		/// Uses color 256 compression for TTF, Type1, and CFF compression
		/// </summary>
		acColor256Compression        = 0x00800000,

        /// <summary>
        /// Use jpeg 2000 compression for JPEG and JPEG2000 images
        /// </summary>
        acJpeg2000Compression = 0x01000000,

        /// <summary>
        /// Email the output file to the document creator
        /// </summary>
        acSendToCreator = 0x02000000,

        /// <summary>
        /// Export the document to HTML output
        /// </summary>
        acExportToHTML = 0x04000000,

        /// <summary>
        /// Export the document to RTF output
        /// </summary>
        acExportToRTF = 0x08000000,

        /// <summary>
        /// Export the document to JPEG output
        /// </summary>
        acExportToJPEG = 0x10000000,

        /// <summary>
        /// Use CCITT compression for images
        /// </summary>
        acCCITTCompression = 0x20000000,

        /// <summary>
        /// Use RC-128 encryption
        /// </summary>
        acEncryptDocument128 = 0x40000000,

        /// <summary>
		/// Automatically detects the compression/downsampling level for images
		/// </summary>
		acAutoImageCompression = 0x80000000,
	}
}
