using System;
using System.ComponentModel;
using System.Text;

namespace CDIntf
{    /// <summary>
	/// Component that provides operations on a PDF document.
	/// </summary>
	public class PDFDocumentControl : Component
	{
		/// <summary>
		/// Native wrapper for every document call; it is created lazily by EnsureCDIntfIsLoaded or
		/// explicitly through UseDll, and stays null until one of them runs.
		/// </summary>
		protected CDIntfNet.CDIntfDll CDintfDll;
		
	    /// <summary>
	    /// Handle of the open document, IntPtr.Zero while none is open; almost every method checks
	    /// it first and returns false, 0 or null instead of calling the native layer.
	    /// </summary>
	    private IntPtr hDoc;
        
		public PDFDocumentControl(IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			hDoc = IntPtr.Zero;
		}

        public PDFDocumentControl()
        {
            hDoc = IntPtr.Zero;
        }

        /// <summary>
        /// Replaces the loaded wrapper, disposing the previous one first so two wrappers are never
        /// held at once; the handle in hDoc is left untouched by the swap.
        /// </summary>
        public void UseDll(String cdintfDllName)
        {
            if (CDintfDll != null)
            {
                CDintfDll.Dispose();
                CDintfDll = null;
            }

            CDintfDll = new CDIntfNet.CDIntfDll(cdintfDllName);
        }

        /// <summary>
        /// Only Open, OpenForPrinting and SetLicenseKey call this; the other methods guard on hDoc
        /// alone and assume a document opened through this control.
        /// </summary>
        protected void EnsureCDIntfIsLoaded()
        {
            if (CDintfDll == null)
            {
                // An empty name is passed through to the wrapper, which decides which library that
                // selects.
                UseDll("");
            } 
        }
        
	/// <summary>
	/// Opens a Compose for .Net file
	/// </summary>
	/// <param name="Filename">File to be opened</param>
	/// <param name="Password">Document password or NULL</param>
	/// <returns>true if document was opened, false othwerwise</returns>
        public bool Open(string Filename, string Password)
        {
			EnsureCDIntfIsLoaded();
            // Any document already open is closed first, so its handle is not lost.
            Close();

            // The native layer reports failure as a negative result; zero and positive values
            // count as success.
            if (CDintfDll.DocOpen(ref hDoc, Filename, Password) < 0)
            {
                return false;
            }

            return true;
        }

	/// <summary>
	/// Closes the current document
	/// </summary>
	/// <returns>True if the document was closed successfully</returns>
	public bool Close()
	{
		// Returns false rather than throwing when nothing is open, so calling Close twice is
		// harmless.
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocClose(hDoc) < 0)
		{
			return false;
		}
		// The handle is cleared only after the native close succeeds; if it fails, hDoc keeps the
		// old value and later calls still use it.
		hDoc = IntPtr.Zero;
		return true;
	}

	/// <summary>
	/// Saves the document to the filename specified
	/// </summary>
	/// <param name="Filename">Filename where document will be stored</param>
	/// <returns>True if document was saved successfully</returns>
        public bool Save(string Filename)
        {
            if (hDoc == IntPtr.Zero)
            {
                return false;
            }
            if (CDintfDll.DocSave(hDoc, Filename) < 0)
            {
                return false;
            }
            return true;
		}

	/// <summary>
	/// Saves the document to the filename specified, in a specified format
	/// </summary>
	/// <param name="Filename">Filename where document will be stored</param>
	/// <param name="SaveOptions">Specifies the document format</param>
	/// <returns>True if document was saved successfully</returns>
	public bool SaveEx(string Filename, acDocSaveOptions SaveOptions)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		// The enum is cast straight to UInt32, so acFileSaveDefault (-1) reaches the native call
		// as 0xFFFFFFFF.
		if (CDintfDll.DocSaveEx(hDoc, Filename, (UInt32)SaveOptions) < 0)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Appends the specified document to the end of the current document
	/// </summary>
	/// <param name="Filename">File to be appended</param>
	/// <param name="Password">Document password or NULL</param>
	/// <returns>True if document was appended successfully</returns>
	public bool Append(string Filename, string Password)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		// The appended file gets its own temporary handle, which this method owns and must close
		// on every path after a successful open.
		IntPtr hDocTmp = IntPtr.Zero;
		if (CDintfDll.DocOpen(ref hDocTmp, Filename, Password) < 0)
		{
			return false;
		}
		if (CDintfDll.DocAppend(hDoc, hDocTmp) < 0)
		{
			// Closed on the failure path too, so a failed append does not leave the temporary
			// document open.
			CDintfDll.DocClose(hDocTmp);
			return false;
		}
		CDintfDll.DocClose(hDocTmp);
		return true;
	}

	/// <summary>
	/// Appends the specified document to the end of the current document
	/// </summary>
	/// <param name="hDocTmp">document handle to the document to be appended</param>
	/// <returns>True if document was appended successfully</returns>
        public bool AppendEx(IntPtr hDocTmp)
        {
            // The caller keeps ownership of hDocTmp; unlike Append, this method never closes it.
            if (hDoc == IntPtr.Zero)
            {
                return false;
            }
            if (CDintfDll.DocAppend(hDoc, hDocTmp) < 0)
            {
                return false;
            }
            return true;
		}

	/// <summary>
	/// Merges the specified document into the current document
	/// </summary>
	/// <param name="Filename">File to be merged</param>
	/// <param name="Password">Document password or NULL</param>
	/// <param name="Options">Only support 1 and 2</param>
	/// <returns>True if document was merged successfully</returns>
	public bool Merge(string Filename, string Password, int Options)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		IntPtr hDocTmp = IntPtr.Zero;
		if (CDintfDll.DocOpen(ref hDocTmp, Filename, Password) < 0)
		{
			return false;
		}
		// Bit 0x1 of Options drives the first flag and bit 0x2 the second; any other bits are
		// ignored. For example, Options = 3 passes true, true.
		if (CDintfDll.DocMerge(hDoc, hDocTmp, ((Options & 0x1) == 0x1) ? true : false, ((Options & 0x2) == 0x2) ? true : false) < 0)
		{
			CDintfDll.DocClose(hDocTmp);
			return false;
		}
		CDintfDll.DocClose(hDocTmp);
		return true;
	}

	/// <summary>
	/// Merges the specified document into the current document
	/// </summary>
	/// <param name="hDocTmp">The document handle to the file to be merged in</param>
	/// <param name="Options">Only support 1 and 2</param>
	/// <returns>True if document was merged successfully</returns>
        public bool MergeEx(IntPtr hDocTmp, int Options)
        {
            if (hDoc == IntPtr.Zero)
            {
                return false;
            }
            // Same bit decoding as Merge; hDocTmp stays owned by the caller and is not closed
            // here.
            if (CDintfDll.DocMerge(hDoc, hDocTmp, ((Options & 0x1) == 0x1) ? true : false, ((Options & 0x2) == 0x2) ? true : false) < 0)
            {
                return false;
            }
            return true;
		}

	/// <summary>
	/// Encrypts the document using RC-40 standard PDF security for older viewers
	/// </summary>
	/// <param name="OwnerPassword">Owner password of the file</param>
	/// <param name="UserPassword">User password of the file</param>
	/// <param name="Permissions">Permission flags defined in WinSpool.h</param>
	/// <returns>True if the document was encrypted successfully</returns>
	public bool Encrypt(string OwnerPassword, string UserPassword, int Permissions)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocEncrypt(hDoc, OwnerPassword, UserPassword, Permissions) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Encrypts the document using RC-128 standard PDF security
	/// </summary>
	/// <param name="OwnerPassword">Owner password of the file</param>
	/// <param name="UserPassword">User password of the file</param>
	/// <param name="Permissions">Permission flags defined in WinSpool.h</param>
	/// <returns>True if the document was encrypted successfully</returns>
	public bool Encrypt128(string OwnerPassword, string UserPassword, int Permissions)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocEncrypt128(hDoc, OwnerPassword, UserPassword, Permissions) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Encrypts the document using RC-256 standard PDF security
	/// </summary>
	/// <param name="OwnerPassword">Owner password of the file</param>
	/// <param name="UserPassword">User password of the file</param>
	/// <param name="Permissions">Permission flags defined in WinSpool.h</param>
	/// <returns>True if the document was encrypted successfully</returns>
	public bool Encrypt256(string OwnerPassword, string UserPassword, int Permissions)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocEncrypt256(hDoc, OwnerPassword, UserPassword, Permissions) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Linearizes the document optimizes document handling over the web
	/// </summary>
	/// <returns>True if the document was linearized successfully</returns>
	public bool Linearize()
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocLinearize(hDoc) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Optimizes the current using image compression and removal of unused resources
	/// </summary>
	/// <param name="Level">PDF Optimization level</param>
	public void Optimize(int Level)
	{
		// Returns silently with no document open, and the native result is discarded, so a caller
		// cannot tell whether optimization ran.
		if (hDoc == IntPtr.Zero)
		{
			return;
		}
		CDintfDll.DocOptimize(hDoc, Level);
		return;
	}

	/// <summary>
	/// Sets a bookmark in the current document.  If the xPos/yPos are not (-1,-1), the bookmark
	/// will link to the (xPos, yPos) location on the current page
	/// </summary>
	/// <param name="Page">Page number bookmark refers to</param>
	/// <param name="Xpos">Horizontal offset of link</param>
	/// <param name="Ypos">Vertical offset of link</param>
	/// <param name="Text">Bookmark text</param>
	/// <param name="Level">Level in the bookmark tree</param>
	/// <returns>The result of adding the bookmark, or 0 if no document is open</returns>
	public int SetBookmarkXY(int Page, int Xpos, int Ypos, String Text, int Level)
	{
		if (hDoc == IntPtr.Zero)
		{
			// With no document open this returns 0 rather than a negative code, so 0 cannot be
			// told apart from a native result of 0.
			return 0;
		}
		
		return CDintfDll.DocSetBookmarkXY(hDoc, Page, Xpos, Ypos, Text, Level);
	}

	/// <summary>
	/// Sets the CD for .NET license key
	/// </summary>
	/// <param name="Company">Name of the company in the license</param>
	/// <param name="Code">Registration code for the product</param>
	/// <returns>True if the license key is accepted</returns>
	public bool SetLicenseKey(string Company, string Code)
	{
		// Loads the wrapper if needed, so the key can be set before any document is opened.
		EnsureCDIntfIsLoaded();
		return CDintfDll.SetLicenseKey(Company, Code);
	}

	/// <summary>
	/// Prints the entire document on the specified printer or NULL for the default printer
	/// </summary>
	/// <param name="PrinterName">Name of the printer</param>
	/// <param name="StartPage">Document printing start page</param>
	/// <param name="EndPage">Document printing end page</param>
	/// <param name="Copies">Number of copies to print</param>
	/// <returns>True if document printed successfully</returns>
	public bool Print(string PrinterName, int StartPage, int EndPage, int Copies)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocPrint(hDoc, PrinterName, StartPage, EndPage, Copies) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exports the current document to an Rtf file
	/// </summary>
	/// <param name="FileName">Output filename</param>
	/// <param name="RtfOptions">Format type of the file to be output</param>
	/// <param name="UseTabs">True tabs</param>
	/// <returns>True if the document was exported successfully</returns>
	public bool ExportToRTF(string FileName, acRtfExportOptions RtfOptions, bool UseTabs)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocConvertToRTF(hDoc, FileName, (UInt32)RtfOptions, UseTabs) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exports the current document to an HTML formatted file
	/// </summary>
	/// <param name="FileName">Output filename</param>
	/// <param name="HtmlOptions">Format of the file to be output</param>
	/// <returns>True if the document was exported successfully</returns>
	public bool ExportToHTML(string FileName, acHtmlExportOptions HtmlOptions)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocConvertToHTML(hDoc, FileName, (UInt32)HtmlOptions) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exports the current document to an HTML formatted file
	/// </summary>
	/// <param name="FileName">Output filename</param>
	/// <param name="HtmlOptions">HTML export options</param>
	/// <param name="imageNamingInfo">Base file name for exported images.</param>
	/// <param name="downsamplingResolution">Sampling resolution for the exported images.</param>
	/// <returns>True if the document was exported successfully</returns>
	public bool ExportToHTMLEx(string FileName, acHtmlExportOptions HtmlOptions, string imageNamingInfo, int downsamplingResolution)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		// Only FileName and HtmlOptions reach the native call; imageNamingInfo and
		// downsamplingResolution are not passed on.
		if (CDintfDll.DocConvertToHTML(hDoc, FileName, (UInt32)HtmlOptions) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exports the current document to an JPEG image file(s)
	/// </summary>
	/// <param name="FileName">Output filename</param>
	/// <param name="JpegOptions">Format type of the file to be output</param>
	/// <returns>True if the document was exported successfully</returns>
	public bool ExportToJPEG(string FileName, acJpegExportOptions JpegOptions)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		// A value of 0 (acJpegExportOptionsDefault) is replaced with the Medium preset before the
		// value is split.
		if (JpegOptions == acJpegExportOptions.acJpegExportOptionsDefault)
		{
			JpegOptions = acJpegExportOptions.acJpegExportOptionsMedium;
		}
		// Each option packs the level in the low 16 bits and the resolution in the high 16 bits.
		// For Medium, 7|(300<<16) gives Level = 7 and Resolution = 300.
		uint Level = (uint)(JpegOptions) & 0xFFFF;
		uint Resolution = (uint)(JpegOptions)>>16;
		
		if (CDintfDll.DocConvertToJPEG(hDoc, FileName, Resolution, Level) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exports the current document to an EXCEL spreadsheet(XLS) file(s)
	/// </summary>
	/// <param name="FileName">Output filename</param>
	/// <param name="ExcelOptions">Export options to be output</param>
	/// <returns>True if the document was exported successfully</returns>
	public bool ExportToEXCEL(string FileName, acExcelExportOptions ExcelOptions)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocConvertToEXCEL(hDoc, FileName, (UInt32)ExcelOptions) < 0)
		{
			return false;
		}
		return true;
	}

    /// <summary>
    /// Exports the current document to a Microsoft's open XML specification file
    /// </summary>
    /// <param name="FileName">Output filename</param>
    /// <param name="XpsLevels">Optimization level</param>
    /// <returns>True if the document was exported successfully</returns>
    public bool ExportToXPS(string FileName, acPDFOptimizeXPSLevels XpsLevels)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocConvertToXPS(hDoc, FileName, (UInt32)XpsLevels) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exports the current document to a TIFF G3 or G4 file(s) 
	/// </summary>
	/// <param name="FileName">Output filename</param>
	/// <param name="TIFFOptions">TIFF export options</param>
	/// <param name="ResolutionOptions">Output resolution</param>
	/// <returns>True if the document was exported successfully</returns>
	public bool ExportToTIFF(string FileName, acTIFFExportOptions TIFFOptions, acResolutionOptions ResolutionOptions)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		// The Default preset is swapped for CCITTMedium, so Default's packed 200 in the high bits
		// never reaches the native call.
		if (TIFFOptions == acTIFFExportOptions.acTiffExportOptionsDefault)
		{
			TIFFOptions = acTIFFExportOptions.acTiffExportOptionsCCITTMedium;
		}
		// The resolution argument comes before the TIFF option in the native call, the reverse of
		// this method's parameter order.
		if (CDintfDll.DocConvertToTIFF(hDoc, FileName, (UInt32)ResolutionOptions, (UInt32)TIFFOptions) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Digitally signs the PDF using the specified PKCS#11 or PFX digital certificate(s)
	/// </summary>
	/// <param name="SignedBy">Certificate name to be used or Smartcard SlotId;PIN;Template</param>
	/// <param name="Reason">Reason for signing</param>
	/// <param name="ImageFile">Image content of the signature</param>
	/// <param name="Location">Where the signature occurred</param>
	/// <param name="PageNumber">Page Number</param>
	/// <param name="HorzPos">Horizontal location</param>
	/// <param name="VertPos">Vertical location</param>
	/// <param name="Width">Width of the signature box</param>
	/// <param name="Height">Height of the signature box</param>
	/// <param name="Flags">Flags.  0x80000000 - invisible signature</param>
	/// <returns>True if the document was signed successfully</returns>
	public bool DigitalSignature(string SignedBy, string Reason, string ImageFile, string Location, int PageNumber,
		int HorzPos, int VertPos, int Width, int Height, int Flags)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocDigitalSignature(hDoc, SignedBy, Reason, ImageFile, Location, PageNumber, HorzPos,
			VertPos, Width, Height, Flags) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Digitally signs the PDF using the specified PKCS#11 or PFX digital certificate(s)
	/// </summary>
	/// <param name="SignedBy">Certificate name to be used or Smartcard SlotId;PIN;Template</param>
	/// <param name="Reason">Reason for signing</param>
	/// <param name="ImageFile">Image content of the signature</param>
	/// <param name="Location">Where the signature occurred</param>
	/// <param name="PageNumber">Page Number</param>
	/// <param name="HorzPos">Horizontal location</param>
	/// <param name="VertPos">Vertical location</param>
	/// <param name="Width">Width of the signature box</param>
	/// <param name="Height">Height of the signature box</param>
	/// <param name="Flags">Flags.  0x80000000 - invisible signature</param>
	/// <param name="Store">name of the certificate source.It can be File, MSCertStoreCU, MSCertStoreLM, or PKCS11. </param>
	/// <param name="DateFormat">The format of signing date within PDF signature. Can be encoded as an ASCII string or as an Unicode string.</param>
	/// <returns>True if the document was signed successfully</returns>
	public bool DigitalSignatureEx(string SignedBy, string Reason, string ImageFile, string Location, int PageNumber,
		int HorzPos, int VertPos, int Width, int Height, int Flags, string Store, string DateFormat)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocDigitalSignatureEx(hDoc, SignedBy, Reason, ImageFile, Location, PageNumber, HorzPos,
			VertPos, Width, Height, Flags, Store, DateFormat) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Adds a specified attachment to the current document.
	/// </summary>
	/// <param name="Name">Embedded file name</param>
	/// <param name="Filename">Attachment filename</param>
	/// <param name="Description">Description of the attachment</param>
	/// <param name="ContentType">MIME type (contenttype/subtype)</param>
	/// <returns>True if the attachment was added successfully</returns>
	public bool AddFileAttachment(string Name, string Filename, string Description, string ContentType)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocAddFileAttachment(hDoc, Name, Filename, Description, ContentType) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Adds a specified attachment to the current document. 
	/// </summary>
	/// <param name="Name">Embedded file name</param>
	/// <param name="Filename">Attachment filename</param>
	/// <param name="Description">Description of the attachment</param>
	/// <param name="ContentType">MIME type (contenttype/subtype)</param>
	/// <param name="Relationship">The value for AFRelationship key in the associate file dictionary</param>
	/// <returns>True if the attachment was added successfully</returns>
	public bool AddFileAttachmentEx(string Name, string Filename, string Description, string ContentType, string Relationship)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocAddFileAttachmentEx(hDoc, Name, Filename, Description, ContentType, Relationship) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Deletes the specified attachment from the current document. 
	/// </summary>
	/// <param name="Filename">Attachment filename</param>
	/// <returns>True if the attachment was deleted successfully</returns>
	public bool DeleteFileAttachment(string Filename)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocDeleteFileAttachment(hDoc, Filename) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Extracts the specified attachment from the current document.
	/// </summary>
	/// <param name="Filename">Attachment filename</param>
	/// <param name="Path">Where to extract the attachment to</param>
	/// <returns>True if the attachment was extracted successfully</returns>
	public bool ExtractFileAttachment(string Filename, string Path)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocExtractFileAttachment(hDoc, Filename, Path) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Gets the current print status of the current document
	/// </summary>
	/// <returns>True if the document will print automatically</returns>
	public bool GetAutoPrinting()
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		int nVal = 0;
		if (CDintfDll.DocGetAutoPrint(hDoc, ref nVal) < 0)
		{
			return false;
		}
		if (nVal == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Setting this to true causes the PDF viewer to print the document when it is opened
	/// </summary>
	/// <param name="val">Set to true if the document should be printed by the viewer</param>
	/// <returns>True if set successfully</returns>
	public bool SetAutoPrinting(bool val)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		// The bool is sent to the native layer as 1 or 0.
		if (CDintfDll.DocSetAutoPrint(hDoc, ((val) ? 1 : 0)) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Splits a document on page boundaries.  Can be called multiple times as long as the Prefix is unique
	/// </summary>
	/// <param name="Prefix">Names of the generated output files</param>
	/// <returns>True if the document was split successfully</returns>
	public bool Split(string Prefix)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocSplit(hDoc, Prefix) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Splits a document on page boundaries.  Can be called multiple times as long as the Prefix is unique
	/// </summary>
	/// <param name="Prefix">>Names of the generated output files</param>
	/// <param name="PosX">X-Axis position of the marked content</param>
	/// <param name="PosY">Y-Axis position of the marked content</param>
	/// <returns>True if the document was split successfully</returns>
	public bool SplitXY(string Prefix, int PosX, int PosY)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocSplitXY(hDoc, Prefix, PosX, PosY) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sets a hyperlink on the specified page at a w/h location relative to upper left corner to an URL
	/// </summary>
	/// <param name="PageNum">Page number hyperlink to be set on</param>
	/// <param name="xStart">Horizontal offset of upper left corner of hyperlink</param>
	/// <param name="yStart">Vertical offset of upper left corner of hyperlink</param>
	/// <param name="xEnd">Horizontal offset of lower right corner of hyperlink</param>
	/// <param name="yEnd">Vertical offset of lower right corner of hyperlink</param>
	/// <param name="URL">URL where the hyperlink will point to</param>
	/// <returns>True if the hyperlink was added successfully</returns>
	public bool SetHyperLinkURL(int PageNum, int xStart, int yStart, int xEnd, int yEnd, string URL)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocSetHyperLinkURL(hDoc, PageNum, xStart, yStart, xEnd, yEnd, URL) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sets a hyperlink on the specified page at a w/h location relative to upper left corner to an internal location
	/// </summary>
	/// <param name="PageNum">Page number hyperlink to be set on</param>
	/// <param name="xStart">Horizontal offset of upper left corner of hyperlink</param>
	/// <param name="yStart">Vertical offset of upper left corner of hyperlink</param>
	/// <param name="xEnd">Horizontal offset of lower right corner of hyperlink</param>
	/// <param name="yEnd">Vertical offset of lower right corner of hyperlink</param>
	/// <param name="DestPageNumber">Page where the hyperlink will point to</param>
	/// <param name="xDest">Jump to page x-axis coordinate</param>
	/// <param name="yDest">Jump to page y-axis coordinate</param>
	/// <returns>True if the hyperlink was added successfully</returns>
	public bool SetHyperLinkInternal(int PageNum, int xStart, int yStart, int xEnd, int yEnd, int DestPageNumber, int xDest, int yDest)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocSetHyperLinkInternal(hDoc, PageNum, xStart, yStart, xEnd, yEnd, DestPageNumber, xDest, yDest) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sets a marked content link on the specified page at a w/h location relative to upper left corner to an attribute
	/// </summary>
	/// <param name="PageNum">Page number hyperlink to be set on</param>
	/// <param name="xStart">Horizontal offset of upper left corner of marked content</param>
	/// <param name="yStart">Vertical offset of upper left corner of marked content</param>
	/// <param name="xEnd">Horizontal offset of lower right corner of marked content</param>
	/// <param name="yEnd">Vertical offset of lower right corner of marked content</param>
	/// <param name="Attrib">The marked content attribute orName</param>
	/// <returns>True if the hyperlink was added successfully</returns>
	public bool SetMarkedContent(int PageNum, int xStart, int yStart, int xEnd, int yEnd, string Attrib)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		if (CDintfDll.DocSetMarkedContent(hDoc, PageNum, xStart, yStart, xEnd, yEnd, Attrib) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Scans the text of the entire document looking for "www" and "http" URLs and adds a hyperlink
	/// around the representative text.
	/// </summary>
	/// <param name="Prefix">Specifies a list of prefixes in order to check and replace.</param>
	public void AutoHyperlinks(string Prefix)
	{
		if (hDoc == IntPtr.Zero)
		{
			return ;
		}
		CDintfDll.DocAutoHyperLinks(hDoc, Prefix);
		return ;
	}
    
	/// <summary>
	/// Scans the text of the entire document looking for "www" and "http" URLs and adds a hyperlink
	/// around the representative text.
	/// </summary>
	/// <param name="Prefix">Specifies a list of prefixes in order to check and replace.</param>
	/// <param name="ClearExistingHyperlinks">Specifies if all previous existing hyperlink should be deleted or not.</param>
	public void AutoHyperlinksEx(string Prefix, bool ClearExistingHyperlinks)
	{
		if (hDoc == IntPtr.Zero)
		{
			return;
		}
		// ClearExistingHyperlinks is never used; this makes exactly the same call as
		// AutoHyperlinks.
		CDintfDll.DocAutoHyperLinks(hDoc, Prefix);
		return;
	}
    
	/// <summary>
	/// Generates bookmarks for the pages in a document -- either from each page's first line, from text with a particular font, or from fonts on each page in decreasing order
	/// </summary>
	/// <param name="Levels">The number of bookmark levels to automatically generate. This is optional and the value is 1 by default.</param>
	/// <param name="Fonts">Specifies a list of fonts in order to check for the text that should be made into a bookmark, where the first font is assigned to the first level bookmarks, the next font is assigned to the second level bookmarks and so on.</param>
	/// <param name="StartPage">Specify the first page on which to start at when processing bookmarks</param>
	public void AutoBookmarks(int Levels, string Fonts, int StartPage)
	{
		if (hDoc == IntPtr.Zero)
		{
			return;
		}
		CDintfDll.DocAutoBookmarks(hDoc, Levels, Fonts, StartPage);
		return;
	}

	/// <summary>
	/// Opens the document for printing that was named in the cdintf.config file or from a call to SetConfigFilename()
	/// </summary>
	/// <param name="fileName">Filename of the document to open</param>
	/// <param name="Password">Password for the document or NULL</param>
	/// <param name="Options">acFileNameOptions structure -- OPTIONS HAVE CHANGED FROM PREVIOUS VERSIONS</param>
	/// <returns>True if the document was opened successfully</returns>
	public bool OpenForPrinting(string fileName, string Password, uint Options)
	{
		EnsureCDIntfIsLoaded();

		// Any document already open is closed first and its handle cleared; the native close
		// result is ignored, so the old handle is dropped even if closing fails.
		if (hDoc != IntPtr.Zero)
		{
			// close the document now
			CDintfDll.DocClose(hDoc);
			hDoc = IntPtr.Zero;
		}

		// When this fails, hDoc holds whatever the native call left in it, which may not be
		// IntPtr.Zero.
		if (CDintfDll.DocOpenForPrinting(ref hDoc, fileName, Password, Options) < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Gets the warning level of the document -- the warning  
	/// level will indicate missing fonts that were substituted
    /// for the document to view properly
	/// </summary>
	/// <returns>Warning level for the document</returns>
	public int GetWarningLevel()
	{
		if (hDoc == IntPtr.Zero)
		{
			return 0;
		}
		int WarningLevel = 0;
		// The native result is ignored, so a failed call returns the initial 0, the same value as
		// no document open.
		CDintfDll.DocGetWarningLevel(hDoc, ref WarningLevel);
		return WarningLevel;
	}

	/// <summary>
	/// Gets the pagecount of the current document
	/// </summary>
	/// <returns>Returns the page count</returns>
	public int GetPageCount()
	{
		int PageCount=0;
		if (hDoc == IntPtr.Zero)
		{
			return 0;
		}
		// The native result is ignored; with no document or a failed call the count comes back as
		// 0.
		CDintfDll.DocGetPageCount(hDoc, out PageCount);
		return PageCount;
	}

	/// <summary>
	/// Clears all bookmarks in the document
	/// </summary>
	public void ClearBookmarks()
	{
		if (hDoc == IntPtr.Zero)
		{
			return;
		}
		CDintfDll.DocClearBookmarks(hDoc);
		return;
	}

	/// <summary>
	/// Searches the text of a document for the specified text
	/// </summary>
	/// <param name="start">Page number to start the search.  Set this to 1 and page increments with subsequent calls</param>
	/// <param name="text">Text to search for</param>
	/// <param name="page">Page the text was found on -- on output</param>
	/// <param name="xPos">Horizontal location in points of the text from the upper left corner of the page -- on output</param>
	/// <param name="yPos">Vertical location in points of the text from the upper left corner of the page -- on output</param>
	/// <returns>True if the text is found -- false if the text is not found</returns>
	public bool SearchText(int start, string text, ref int page, ref double xPos, ref double yPos)
	{
		if (hDoc == IntPtr.Zero)
		{
			return false;
		}
		// Only the native result decides the return value; page, xPos and yPos are written by the
		// native call, so after a false return they are not guaranteed to be meaningful.
		if (CDintfDll.DocSearchText(hDoc, start, text, ref page, ref xPos, ref yPos) < 0)
		{
			return false;
		}
		return true;
	}
	    
	/// <summary>
	/// The metadata getters return null with no document open, and read into a 512-character buffer
	/// whose capacity is passed as the limit, so longer values come back cut to what the native
	/// side fits in the buffer.
	/// </summary>
	public string Title
	{
		get
		{
			if (hDoc != IntPtr.Zero)
			{
				StringBuilder sb = new StringBuilder(512);
				CDintfDll.DocGetTitle(hDoc, sb, sb.Capacity);
				return sb.ToString();
			}
			return null;
		}
		set
		{
			// Setting a value with no document open does nothing and raises no error.
			if (hDoc != IntPtr.Zero)
			{
				CDintfDll.DocSetTitle(hDoc, value);
			}
		}
	}

	public string Subject
	{
		get
		{
			if (hDoc != IntPtr.Zero)
			{
				StringBuilder sb = new StringBuilder(512);
				CDintfDll.DocGetSubject(hDoc, sb, sb.Capacity);
				return sb.ToString();
			}
			return null;
		}
		set
		{
			if (hDoc != IntPtr.Zero)
			{
				CDintfDll.DocSetSubject(hDoc, value);
			}
		}
	}
	public string Creator
	{
		get
		{
			if (hDoc != IntPtr.Zero)
			{
				StringBuilder sb = new StringBuilder(512);
				CDintfDll.DocGetCreator(hDoc, sb, sb.Capacity);
				return sb.ToString();
			}
			return null;
		}
		set
		{
			if (hDoc != IntPtr.Zero)
			{
				CDintfDll.DocSetCreator(hDoc, value);
			}
		}
	}
	public string Author
	{
		get
		{
			if (hDoc != IntPtr.Zero)
			{
				StringBuilder sb = new StringBuilder(512);
				CDintfDll.DocGetAuthor(hDoc, sb, sb.Capacity);
				return sb.ToString();
			}
			return null;
		}
		set
		{
			if (hDoc != IntPtr.Zero)
			{
				CDintfDll.DocSetAuthor(hDoc, value);
			}
		}
	}

		/// <summary>
		/// Gets or sets the keywords of the PDF.
		/// </summary>
		public string Keywords
		{
			get
			{
				if (hDoc != IntPtr.Zero)
				{
					StringBuilder sb = new StringBuilder(512);
					CDintfDll.DocGetKeywords(hDoc, sb, sb.Capacity);
					return sb.ToString();
				}
				return null;
			}
			set
			{
				if (hDoc != IntPtr.Zero)
				{
					CDintfDll.DocSetKeywords(hDoc, value);
				}
			}
		}
	}
}
