namespace CDIntf
{
	/// <summary>
	/// Second set of options for file name sets.
	/// </summary>
	public enum acFileNameOptions2 : uint
	{
		/// <summary>
		/// Prompts for a filename
		/// </summary>
		PromptForDest               = 0x00000001,

		/// <summary>
		/// Sends the Courier Font to the PDF output
		/// </summary>
		SendPDFCourier              = 0x00000002,

		/// <summary>
		/// Opens a PDF Viewer and displays the PDF Document
		/// </summary>
		PreviewPDF                  = 0x00000004,

		/// <summary>
		/// Uses the registry from the original login when executing as SYSTEM
		/// </summary>
		UseGetAvailableData         = 0x00000008
	}
}
