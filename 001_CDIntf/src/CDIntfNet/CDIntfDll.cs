/*
 * Loads a native printer-driver interface library at run time and exposes each of its exports as a
 * public delegate field, so callers reach native code through fields such as DriverInit or DocOpen
 * instead of static DllImport declarations. Construction picks a library file, either a given name
 * or one derived from this assembly's version and the process bitness. It loads that file into
 * m_dll, then Init resolves every export by name, and Init is the only place the delegate fields
 * are assigned. Each delegate type's attributes fix whether its strings cross as ANSI or UTF-16,
 * and each field is bound to the export name that matches that choice. Dispose, or the finalizer,
 * releases the module, and after that none of the delegate fields may be called.
 */
using System;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;

namespace CDIntfNet
{
    public class CDIntfDll : IDisposable
    {
        /// <summary>
        /// Module handle from win32.LoadLibrary. It is nonzero from a successful Init until Dispose
        /// sets it back to IntPtr.Zero, which is also what makes a second Dispose do nothing.
        /// load_function resolves every export against this handle, so it must be set before any
        /// load_function call.
        /// </summary>
        protected IntPtr m_dll;

        //-------------------------------------------------------------------------------------------
        //Imports
        //-------------------------------------------------------------------------------------------

        //Driver Interface Functions

        //Driver Initialization
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate IntPtr DriverInit_t(System.String szPrinter);
        /// <summary>
        /// Returns an IntPtr handle. The string argument crosses as ANSI because this delegate type
        /// sets no CharSet, and the attribute's default is Ansi. This class does not keep the
        /// returned handle; callers hold it and pass it to the delegates that take an IntPtr.
        /// </summary>
        public DriverInit_t DriverInit;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate void DriverEnd_t(IntPtr hIntf);
        /// <summary>
        /// Takes the handle under the parameter name hIntf and returns void, so this call reports
        /// no result.
        /// </summary>
        public DriverEnd_t DriverEnd;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate IntPtr PDFDriverInit_t(System.String szPrinter);
        /// <summary>
        /// Same shape as DriverInit: one ANSI string in and an IntPtr out, bound to the export of
        /// the same name.
        /// </summary>
        public PDFDriverInit_t PDFDriverInit;

        //Printer Functions
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetPrinterParamStr_t(IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] String szParam, String szValue);
        /// <summary>
        /// Mixes encodings in one call. CharSet.Unicode makes szValue a UTF-16 string, while the
        /// MarshalAs override keeps szParam ANSI, and the field is bound to the export ending in W.
        /// Changing either attribute changes the bytes the native side reads.
        /// </summary>
        public SetPrinterParamStr_t SetPrinterParamStr;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int GetPrinterParamStr_t(IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] String szParam, [Out] StringBuilder szValue, int nLen);
        /// <summary>
        /// The marshaler allocates a native buffer from the StringBuilder's capacity and copies the
        /// UTF-16 text back after the call. nLen should therefore not exceed that Capacity, for
        /// example a StringBuilder(256) with nLen 256.
        /// </summary>
        public GetPrinterParamStr_t GetPrinterParamStr;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetPrinterParamInt_t(IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] String szParam, int nValue);
        public SetPrinterParamInt_t SetPrinterParamInt;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int GetPrinterParamInt_t(IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] String szParam);
        /// <summary>
        /// CharSet.Unicode has no string left to affect here, because MarshalAs forces the only
        /// string parameter to ANSI. The int value is returned directly.
        /// </summary>
        public GetPrinterParamInt_t GetPrinterParamInt;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetDefaultPrinter_t(IntPtr hPrinter);
        public SetDefaultPrinter_t SetDefaultPrinter;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetImageOptions_t(IntPtr hPrinter);
        public GetImageOptions_t GetImageOptions;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate void SetImageOptions_t(IntPtr hPrinter, int nValue);
        /// <summary>
        /// Unlike GetImageOptions, this setter returns void, so its outcome cannot be read from the
        /// call. SetPrinterLanguage below has the same shape.
        /// </summary>
        public SetImageOptions_t SetImageOptions;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetPrinterLanguage_t(IntPtr hPrinter);
        public GetPrinterLanguage_t GetPrinterLanguage;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate void SetPrinterLanguage_t(IntPtr hPrinter, int nValue);
        public SetPrinterLanguage_t SetPrinterLanguage;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int RestoreDefaultPrinter_t(IntPtr hPrinter);
        public RestoreDefaultPrinter_t RestoreDefaultPrinter;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int CaptureEvents_t(IntPtr hPrinter, bool bCapture);
        /// <summary>
        /// The C# bool is marshaled as a four-byte Win32 BOOL by default, so true arrives as a
        /// nonzero int and false as zero.
        /// </summary>
        public CaptureEvents_t CaptureEvents;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Ansi)]
        public
        delegate int SendMessagesTo_t(IntPtr hPrinter, System.String szWndClass);
        /// <summary>
        /// CharSet.Ansi is explicit here, so the window class name crosses as ANSI and the field is
        /// bound to the export without a W suffix.
        /// </summary>
        public SendMessagesTo_t SendMessagesTo;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate void GetLastErrorMsg_t(StringBuilder Msg, int MaxMsg);
        /// <summary>
        /// This delegate sets no CharSet, so the message comes back as ANSI text converted into the
        /// StringBuilder, and MaxMsg should not exceed the builder's Capacity. It returns void, so
        /// the builder's contents are the only result.
        /// </summary>
        public GetLastErrorMsg_t GetLastErrorMsg;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetBookmark_t(IntPtr hDC, int Parent, String Title);
        /// <summary>
        /// With no CharSet, Title is sent as ANSI. SetHyperLink below is Unicode and bound to a W
        /// export instead. hDC is passed through unchanged from the caller.
        /// </summary>
        public SetBookmark_t SetBookmark;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetHyperLink_t(IntPtr hDC, String Url);
        public SetHyperLink_t SetHyperLink;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetLayer_t(IntPtr hDC, String LayerInfo);
        public SetLayer_t SetLayer;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetMarkedContent_t(IntPtr hDC, String MarkedContent);
        public SetMarkedContent_t SetMarkedContent;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetAlphaLevel_t(IntPtr hDC, int StrokeAlpha, int FillAlpha);
        /// <summary>
        /// Only ints cross here, so the delegate needs no CharSet. StrokeAlpha and FillAlpha are
        /// passed exactly as given, with no range check on this side.
        /// </summary>
        public SetAlphaLevel_t SetAlphaLevel;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSetBookmarkXY_t(IntPtr hDoc, int Page, int Xpos, int Ypos, String Text, int Level);
        /// <summary>
        /// Page, the positions and Level are plain ints, and Text crosses as UTF-16 to
        /// DocSetBookmarkXYW.
        /// </summary>
        public DocSetBookmarkXY_t DocSetBookmarkXY;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Ansi)]
        public
        delegate int EnablePrinter_t(IntPtr hPrinter, String Company, String Code);
        /// <summary>
        /// Company and Code cross as ANSI here. SetLicenseKey takes parameters with the same names
        /// but sends them as UTF-16 to SetLicenseKeyW, so the same values reach the two exports in
        /// different encodings.
        /// </summary>
        public EnablePrinter_t EnablePrinter;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocOpen_t(ref IntPtr phDoc, String Filename, [MarshalAs(UnmanagedType.LPStr)] String password);
        /// <summary>
        /// phDoc is passed by reference, so the native function can write a document handle back
        /// into the caller's variable. Filename crosses as UTF-16, while password is ANSI because
        /// of the MarshalAs override.
        /// </summary>
        public DocOpen_t DocOpen;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocClose_t(IntPtr hDoc);
        /// <summary>
        /// Takes the handle by value. This class keeps no record of open document handles, so
        /// pairing each opened handle with DocClose is left to the caller.
        /// </summary>
        public DocClose_t DocClose;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocAppend_t(IntPtr hDoc, IntPtr hDocSrc);
        /// <summary>
        /// hDoc and hDocSrc are two separate handles supplied by the caller; the class stores
        /// neither of them.
        /// </summary>
        public DocAppend_t DocAppend;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocMerge_t(IntPtr hDoc, IntPtr hDocSrc, bool Repeat, bool Above);
        /// <summary>
        /// Repeat and Above are C# bools, sent as four-byte BOOL values.
        /// </summary>
        public DocMerge_t DocMerge;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocEncrypt_t(IntPtr hDoc, String OwnerPassword, String UserPassword, int Permissions);
        /// <summary>
        /// The three encryption delegates share one signature and differ only in the export they
        /// are bound to: DocEncryptW, DocEncrypt128W and DocEncrypt256W. Both passwords cross as
        /// UTF-16 and Permissions as an int.
        /// </summary>
        public DocEncrypt_t DocEncrypt;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocEncrypt128_t(IntPtr hDoc, String OwnerPassword, String UserPassword, int Permissions);
        public DocEncrypt128_t DocEncrypt128;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocEncrypt256_t(IntPtr hDoc, String OwnerPassword, String UserPassword, int Permissions);
        public DocEncrypt256_t DocEncrypt256;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocLinearize_t(IntPtr hDoc);
        public DocLinearize_t DocLinearize;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSave_t(IntPtr hDoc, String Filename);
        public DocSave_t DocSave;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSaveEx_t(IntPtr hDoc, String Filename, uint Options);
        /// <summary>
        /// Options is a uint, so flag values above int.MaxValue can be passed without casting them
        /// to a negative int.
        /// </summary>
        public DocSaveEx_t DocSaveEx;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocOptimize_t(IntPtr hDoc, int Level);
        /// <summary>
        /// Level is a signed int here, while DocConvertToJPEG takes its Level as a uint. A value
        /// must be cast to match each delegate.
        /// </summary>
        public DocOptimize_t DocOptimize;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocConvertToHTML_t(IntPtr hDoc, String FileName, uint Options);
        public DocConvertToHTML_t DocConvertToHTML;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocConvertToRTF_t(IntPtr hDoc, String FileName, uint Options, bool UseTab);
        /// <summary>
        /// UseTab is a C# bool marshaled as a four-byte BOOL, following the uint Options.
        /// </summary>
        public DocConvertToRTF_t DocConvertToRTF;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocConvertToJPEG_t(IntPtr hDoc, String FileName, uint Resolution, uint Level);
        /// <summary>
        /// Resolution and Level are unsigned here, as are Resolution and Options in
        /// DocConvertToTIFF.
        /// </summary>
        public DocConvertToJPEG_t DocConvertToJPEG;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocConvertToEXCEL_t(IntPtr hDoc, String FileName, uint Options);
        public DocConvertToEXCEL_t DocConvertToEXCEL;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocConvertToXPS_t(IntPtr hDoc, String FileName, uint Options);
        public DocConvertToXPS_t DocConvertToXPS;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocConvertToTIFF_t(IntPtr hDoc, String FileName, uint Resolution, uint Options);
        public DocConvertToTIFF_t DocConvertToTIFF;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocPrint_t(IntPtr hDoc, String PrinterName, int lStartPage, int lEndPage, int lCopies);
        /// <summary>
        /// PrinterName crosses as UTF-16. lStartPage, lEndPage and lCopies are passed as 32-bit
        /// ints in that order.
        /// </summary>
        public DocPrint_t DocPrint;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocGetAutoPrint_t(IntPtr hDoc, ref int val);
        /// <summary>
        /// val is passed by reference so the native side can write a value into the caller's int.
        /// The int return value is a separate result.
        /// </summary>
        public DocGetAutoPrint_t DocGetAutoPrint;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocSetAutoPrint_t(IntPtr hDoc, int val);
        public DocSetAutoPrint_t DocSetAutoPrint;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocAddFileAttachment_t(IntPtr hDoc, String Name, String FileName, String Description, String Content);
        public DocAddFileAttachment_t DocAddFileAttachment;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocAddFileAttachmentEx_t(IntPtr hDoc, String Name, String FileName, String Description, String Content, String Relationship);
        /// <summary>
        /// Extends DocAddFileAttachment's parameter list with one more UTF-16 string, Relationship,
        /// and is bound to a different export.
        /// </summary>
        public DocAddFileAttachmentEx_t DocAddFileAttachmentEx;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocDeleteFileAttachment_t(IntPtr hDoc, String Name);
        public DocDeleteFileAttachment_t DocDeleteFileAttachment;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocExtractFileAttachment_t(IntPtr hDoc, String Name, String Path);
        public DocExtractFileAttachment_t DocExtractFileAttachment;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSplit_t(IntPtr hDoc, String Prefix);
        public DocSplit_t DocSplit;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSplitXY_t(IntPtr hDoc, String Prefix, int PosX, int PosY);
        /// <summary>
        /// Adds the int PosX and PosY to DocSplit's parameters; Prefix crosses as UTF-16 in both.
        /// </summary>
        public DocSplitXY_t DocSplitXY;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocAutoHyperLinks_t(IntPtr hDoc, String Prefix);
        public DocAutoHyperLinks_t DocAutoHyperLinks;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocAutoBookmarks_t(IntPtr hDoc, int Levels, String Font, int StartPage);
        public DocAutoBookmarks_t DocAutoBookmarks;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocSetHyperLinkInternal_t(IntPtr hDoc, int PageNumber, int xStart, int yStart, int xEnd, int yEnd, int DestPageNumber, int DestX, int DestY);
        /// <summary>
        /// Carries only ints, so it has no CharSet. The nine arguments pass in the listed order,
        /// and since they all share one type, a swapped pair still compiles but sends the wrong
        /// values.
        /// </summary>
        public DocSetHyperLinkInternal_t DocSetHyperLinkInternal;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSetHyperLinkURL_t(IntPtr hDoc, int PageNumber, int xStart, int yStart, int xEnd, int yEnd, String URL);
        public DocSetHyperLinkURL_t DocSetHyperLinkURL;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSetMarkedContent_t(IntPtr hDoc, int PageNumber, int xStart, int yStart, int xEnd, int yEnd, String Attributes);
        public DocSetMarkedContent_t DocSetMarkedContent;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocDigitalSignature_t(IntPtr hDoc, String SignedBy, String Reason, String ImageFile, String Location, int PageNumber, int HorzPos, int VertPos, int Width, int Height, int Flags);
        /// <summary>
        /// Takes eleven arguments in a fixed order, mostly ints of one type. Swapping two such as
        /// HorzPos and VertPos compiles but hands the native side the wrong values.
        /// </summary>
        public DocDigitalSignature_t DocDigitalSignature;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocDigitalSignatureEx_t(IntPtr hDoc, String SignedBy, String Reason, String ImageFile, String Location,
                            int PageNumber,
                            int HorzPos, int VertPos, int Width, int Height, int Flags,
                            String Store, String DateFormat);
        /// <summary>
        /// Has the same first eleven parameters as DocDigitalSignature, followed by two more UTF-16
        /// strings, Store and DateFormat.
        /// </summary>
        public DocDigitalSignatureEx_t DocDigitalSignatureEx;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate bool SetLicenseKey_t(String Company, String Code);
        /// <summary>
        /// Returns a C# bool marshaled from a four-byte BOOL, while most delegates here return int.
        /// It takes no handle argument.
        /// </summary>
        public SetLicenseKey_t SetLicenseKey;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate void SetSimPostscript_t(IntPtr hPrinter, bool SimPostscriptValue);
        /// <summary>
        /// Returns void and takes a four-byte BOOL flag, so the call reports no result.
        /// </summary>
        public SetSimPostscript_t SetSimPostscript;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetDefaultConfig_t(IntPtr hPrinter);
        /// <summary>
        /// Takes only the handle and returns an int result.
        /// </summary>
        public SetDefaultConfig_t SetDefaultConfig;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetHorizontalMargin_t(IntPtr hPrinter, int Margin);
        /// <summary>
        /// The margin setters and getters exchange plain ints. The setters take the value after the
        /// handle, and the getters return it directly instead of through a ref parameter.
        /// </summary>
        public SetHorizontalMargin_t SetHorizontalMargin;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetVerticalMargin_t(IntPtr hPrinter, int Margin);
        public SetVerticalMargin_t SetVerticalMargin;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetHorizontalMargin_t(IntPtr hPrinter);
        public GetHorizontalMargin_t GetHorizontalMargin;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetVerticalMargin_t(IntPtr hPrinter);
        public GetVerticalMargin_t GetVerticalMargin;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Ansi)]
        public
        delegate int BatchConvertEx_t(IntPtr hPrinter, String FileName);
        /// <summary>
        /// CharSet.Ansi is explicit, so FileName crosses as ANSI text in the current code page, and
        /// the export has no W suffix.
        /// </summary>
        public BatchConvertEx_t BatchConvertEx;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetWatermark_t(IntPtr hPrinter, String szWatermark, String szFont, int fontSize, int Orientation, int color, int xPos, int yPos, bool bForeground);
        /// <summary>
        /// bForeground is a four-byte BOOL. SetWatermarkEx replaces it with an int Options and adds
        /// a UTF-16 szFileName at the end.
        /// </summary>
        public SetWatermark_t SetWatermark;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetWatermarkEx_t(IntPtr hPrinter, String szWatermark, String szFont, int fontSize, int Orientation, int color, int xPos, int yPos, int Options, String szFileName);
        public SetWatermarkEx_t SetWatermarkEx;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetPaperSize_t(IntPtr hPrinter, int nPaperSize);
        /// <summary>
        /// Paper size, orientation and resolution follow one pattern: the setter takes an int after
        /// the handle, and the getter returns the int directly.
        /// </summary>
        public SetPaperSize_t SetPaperSize;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetPaperSize_t(IntPtr hPrinter);
        public GetPaperSize_t GetPaperSize;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetOrientation_t(IntPtr hPrinter, int nOrientation);
        public SetOrientation_t SetOrientation;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetOrientation_t(IntPtr hPrinter);
        public GetOrientation_t GetOrientation;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetResolution_t(IntPtr hPrinter, int nResolution);
        public SetResolution_t SetResolution;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetResolution_t(IntPtr hPrinter);
        public GetResolution_t GetResolution;

        // Quality Settings
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetJPEGCompression_t(IntPtr hPrinter);
        /// <summary>
        /// These quality settings come in getter and setter pairs on the printer handle. Every
        /// setter passes its value as a plain int, including those whose parameter is named
        /// bCompression.
        /// </summary>
        public GetJPEGCompression_t GetJPEGCompression;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetJPEGCompression_t(IntPtr hPrinter, int bCompression);
        public SetJPEGCompression_t SetJPEGCompression;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetJPegLevel_t(IntPtr hPrinter);
        public GetJPegLevel_t GetJPegLevel;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetJPegLevel_t(IntPtr hPrinter, int nLevel);
        public SetJPegLevel_t SetJPegLevel;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetQualityLevel_t(IntPtr hPrinter);
        public GetQualityLevel_t GetQualityLevel;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetQualityLevel_t(IntPtr hPrinter, int nLevel);
        public SetQualityLevel_t SetQualityLevel;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetColor256Compression_t(IntPtr hPrinter);
        public GetColor256Compression_t GetColor256Compression;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetColor256Compression_t(IntPtr hPrinter, int bCompression);
        public SetColor256Compression_t SetColor256Compression;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int GetJPeg2000Compression_t(IntPtr hPrinter);
        public GetJPeg2000Compression_t GetJPeg2000Compression;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetJPeg2000Compression_t(IntPtr hPrinter, int bCompression);
        public SetJPeg2000Compression_t SetJPeg2000Compression;


        //Document functions
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int Lock_t(IntPtr hPrinter, String LockName);
        /// <summary>
        /// Lock and Unlock both take a UTF-16 LockName; only Unlock adds a Timeout int.
        /// </summary>
        public Lock_t Lock;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int Unlock_t(IntPtr hPrinter, String LockName, int Timeout);
        public Unlock_t Unlock;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetDocFileProps_t(IntPtr hPrinter, String DocTitle, int Options, String FileDir, String FileName);
        /// <summary>
        /// Options is an int placed between two UTF-16 strings, with FileDir before FileName. All
        /// three strings cross as UTF-16.
        /// </summary>
        public SetDocFileProps_t SetDocFileProps;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocGetPageCount_t(IntPtr hDoc, out int PageCount);
        /// <summary>
        /// PageCount is an out parameter, so the caller need not initialise it before the call. The
        /// int return value is a separate result.
        /// </summary>
        public DocGetPageCount_t DocGetPageCount;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocOpenForPrinting_t(ref IntPtr hDoc, String fileName, [MarshalAs(UnmanagedType.LPStr)] String password, uint Options);
        /// <summary>
        /// As in DocOpen, the handle is written back through ref and password is forced to ANSI.
        /// This delegate adds a uint Options and is bound to DocOpenForPrintingW.
        /// </summary>
        public DocOpenForPrinting_t DocOpenForPrinting;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSearchText_t(IntPtr hDoc, int start, String text, ref int page, ref double xPos, ref double yPos);
        /// <summary>
        /// start and text are inputs, while page, xPos and yPos are passed by reference so the
        /// native side can read and overwrite them. xPos and yPos are doubles, unlike the int
        /// coordinates used elsewhere in this class.
        /// </summary>
        public DocSearchText_t DocSearchText;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocClearBookmarks_t(IntPtr hDC);
        public DocClearBookmarks_t DocClearBookmarks;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int SetDocxSettings_t(IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] String settingsFile);
        /// <summary>
        /// Sets no CharSet, but MarshalAs LPStr makes settingsFile ANSI regardless.
        /// </summary>
        public SetDocxSettings_t SetDocxSettings;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public
        delegate int DocGetWarningLevel_t(IntPtr hDoc, ref int WarningLevel);
        /// <summary>
        /// WarningLevel is passed by reference, the same pattern as DocGetAutoPrint.
        /// </summary>
        public DocGetWarningLevel_t DocGetWarningLevel;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetTitle_t(IntPtr hPrinter, String value);
        /// <summary>
        /// The five setters SetTitle through SetKeywords and the five DocSet counterparts share one
        /// shape: a handle plus one UTF-16 value, each bound to its W export. The two groups differ
        /// only in which handle they are given.
        /// </summary>
        public SetTitle_t SetTitle;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetSubject_t(IntPtr hPrinter, String value);
        public SetSubject_t SetSubject;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetCreator_t(IntPtr hPrinter, String value);
        public SetCreator_t SetCreator;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetAuthor_t(IntPtr hPrinter, String value);
        public SetAuthor_t SetAuthor;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SetKeywords_t(IntPtr hPrinter, String value);
        public SetKeywords_t SetKeywords;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSetTitle_t(IntPtr hDoc, String value);
        public DocSetTitle_t DocSetTitle;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSetSubject_t(IntPtr hDoc, String value);
        public DocSetSubject_t DocSetSubject;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSetCreator_t(IntPtr hDoc, String value);
        public DocSetCreator_t DocSetCreator;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSetAuthor_t(IntPtr hDoc, String value);
        public DocSetAuthor_t DocSetAuthor;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocSetKeywords_t(IntPtr hDoc, String value);
        public DocSetKeywords_t DocSetKeywords;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocGetTitle_t(IntPtr hDoc, [Out] StringBuilder value, int nLen);
        /// <summary>
        /// The five DocGet delegates use the same StringBuilder pattern as GetPrinterParamStr. nLen
        /// should not exceed the builder's Capacity, and the UTF-16 result is copied into the
        /// builder after the call.
        /// </summary>
        public DocGetTitle_t DocGetTitle;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocGetSubject_t(IntPtr hDoc, [Out] StringBuilder value, int nLen);
        public DocGetSubject_t DocGetSubject;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocGetCreator_t(IntPtr hDoc, [Out] StringBuilder value, int nLen);
        public DocGetCreator_t DocGetCreator;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocGetAuthor_t(IntPtr hDoc, [Out] StringBuilder value, int nLen);
        public DocGetAuthor_t DocGetAuthor;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int DocGetKeywords_t(IntPtr hDoc, [Out] StringBuilder value, int nLen);
        public DocGetKeywords_t DocGetKeywords;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SendMail_t(String to, String cc, String bcc, String subject, String message, String filenames, int options);
        /// <summary>
        /// Takes no handle. The address lists, subject, message and filenames are all UTF-16
        /// strings, followed by an int options value.
        /// </summary>
        public SendMail_t SendMail;

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public
        delegate int SendSmtpMail_t(String hostname, long port, String from, String to, String cc, String bcc, String subject, String message, String filenames);
        /// <summary>
        /// port is a C# long and therefore crosses as a 64-bit value. Every later argument is
        /// placed after those eight bytes.
        /// </summary>
        public SendSmtpMail_t SendSmtpMail;


        //Constructors and Destructors
        public CDIntfDll()
        {
            // Derives the library name from this assembly's version and the process bitness, then
            // loads it. Any load or bind failure throws out of the constructor.
            Init(GetDefaultDllName());
        }

        public CDIntfDll(String dllName)
        {
            // An explicit name is tried as given. An empty string falls back to the default name,
            // but null is not equal to "", so it passes that check unchanged.
            Init(dllName);
        }

        /// <summary>
        /// Loads the module first because every load_function call resolves against m_dll, then
        /// binds each delegate field in turn. If a bind throws, the exception leaves the
        /// constructor, but the finalizer still runs for the partly built object and frees m_dll.
        /// </summary>
        protected void Init(String dllName)
        {
            // Only the exact empty string selects the default name.
            if (dllName == "")
                dllName = GetDefaultDllName();
            m_dll = win32.LoadLibrary(dllName);

            // A zero handle means the load failed. Throwing here stops Init before any export is
            // looked up on a zero module.
            if (m_dll == IntPtr.Zero)
                throw new Exception("The dll " + dllName + " was not found or failed to load");

            // Each name must be an export of the loaded module. The delegate type given to
            // load_function decides how arguments are marshaled, so the type and name on each line
            // must stay matched.
            DriverInit = load_function<DriverInit_t>("DriverInit");
            DriverEnd = load_function<DriverEnd_t>("DriverEnd");
            PDFDriverInit = load_function<PDFDriverInit_t>("PDFDriverInit");
            // Names ending in W are paired with delegate types declared with CharSet.Unicode.
            // Plain names go with ANSI or string-free types. Swapping one would send UTF-16 text
            // to an ANSI export or the reverse.
            SetPrinterParamStr = load_function<SetPrinterParamStr_t>("SetPrinterParamStrW");
            GetPrinterParamStr = load_function<GetPrinterParamStr_t>("GetPrinterParamStrW");
            SetPrinterParamInt = load_function<SetPrinterParamInt_t>("SetPrinterParamInt");
            GetPrinterParamInt = load_function<GetPrinterParamInt_t>("GetPrinterParamInt");
            SetDefaultPrinter = load_function<SetDefaultPrinter_t>("SetDefaultPrinter");
            GetImageOptions = load_function<GetImageOptions_t>("GetImageOptions");
            SetImageOptions = load_function<SetImageOptions_t>("SetImageOptions");
            GetPrinterLanguage = load_function<GetPrinterLanguage_t>("GetPrinterLanguage");
            SetPrinterLanguage = load_function<SetPrinterLanguage_t>("SetPrinterLanguage");
            RestoreDefaultPrinter = load_function<RestoreDefaultPrinter_t>("RestoreDefaultPrinter");
            CaptureEvents = load_function<CaptureEvents_t>("CaptureEvents");
            SendMessagesTo = load_function<SendMessagesTo_t>("SendMessagesTo");
            GetLastErrorMsg = load_function<GetLastErrorMsg_t>("GetLastErrorMsg");
            SetBookmark = load_function<SetBookmark_t>("SetBookmark");
            SetHyperLink = load_function<SetHyperLink_t>("SetHyperLinkW");
            SetLayer = load_function<SetLayer_t>("SetLayerW");
            SetMarkedContent = load_function<SetMarkedContent_t>("SetMarkedContentW");
            SetAlphaLevel = load_function<SetAlphaLevel_t>("SetAlphaLevel");
            DocSetBookmarkXY = load_function<DocSetBookmarkXY_t>("DocSetBookmarkXYW");
            EnablePrinter = load_function<EnablePrinter_t>("EnablePrinter");
            DocOpen = load_function<DocOpen_t>("DocOpenW");
            DocClose = load_function<DocClose_t>("DocClose");
            DocAppend = load_function<DocAppend_t>("DocAppend");
            DocMerge = load_function<DocMerge_t>("DocMerge");
            DocEncrypt = load_function<DocEncrypt_t>("DocEncryptW");
            DocEncrypt128 = load_function<DocEncrypt128_t>("DocEncrypt128W");
            DocEncrypt256 = load_function<DocEncrypt256_t>("DocEncrypt256W");
            DocLinearize = load_function<DocLinearize_t>("DocLinearize");
            DocSave = load_function<DocSave_t>("DocSaveW");
            DocSaveEx = load_function<DocSaveEx_t>("DocSaveExW");
            DocOptimize = load_function<DocOptimize_t>("DocOptimize");
            DocConvertToHTML = load_function<DocConvertToHTML_t>("DocConvertToHTMLW");
            DocConvertToRTF = load_function<DocConvertToRTF_t>("DocConvertToRTFW");
            DocConvertToJPEG = load_function<DocConvertToJPEG_t>("DocConvertToJPEGW");
            DocConvertToEXCEL = load_function<DocConvertToEXCEL_t>("DocConvertToEXCELW");
            DocConvertToXPS = load_function<DocConvertToXPS_t>("DocConvertToXPSW");
            DocConvertToTIFF = load_function<DocConvertToTIFF_t>("DocConvertToTIFFW");
            DocPrint = load_function<DocPrint_t>("DocPrintW");
            DocGetAutoPrint = load_function<DocGetAutoPrint_t>("DocGetAutoPrint");
            DocSetAutoPrint = load_function<DocSetAutoPrint_t>("DocSetAutoPrint");
            DocAddFileAttachment = load_function<DocAddFileAttachment_t>("DocAddFileAttachmentW");
            DocAddFileAttachmentEx = load_function<DocAddFileAttachmentEx_t>("DocAddFileAttachmentExW");
            DocDeleteFileAttachment = load_function<DocDeleteFileAttachment_t>("DocDeleteFileAttachmentW");
            DocExtractFileAttachment = load_function<DocExtractFileAttachment_t>("DocExtractFileAttachmentW");
            DocSplit = load_function<DocSplit_t>("DocSplitW");
            DocSplitXY = load_function<DocSplitXY_t>("DocSplitXYW");
            DocAutoHyperLinks = load_function<DocAutoHyperLinks_t>("DocAutoHyperLinksW");
            DocAutoBookmarks = load_function<DocAutoBookmarks_t>("DocAutoBookmarksW");
            DocSetHyperLinkInternal = load_function<DocSetHyperLinkInternal_t>("DocSetHyperLinkInternal");
            DocSetHyperLinkURL = load_function<DocSetHyperLinkURL_t>("DocSetHyperLinkURLW");
            DocSetMarkedContent = load_function<DocSetMarkedContent_t>("DocSetMarkedContentW");
            DocDigitalSignature = load_function<DocDigitalSignature_t>("DocDigitalSignatureW");
            DocDigitalSignatureEx = load_function<DocDigitalSignatureEx_t>("DocDigitalSignatureExW");
            SetLicenseKey = load_function<SetLicenseKey_t>("SetLicenseKeyW");
            SetSimPostscript = load_function<SetSimPostscript_t>("SetSimPostscript");
            SetDefaultConfig = load_function<SetDefaultConfig_t>("SetDefaultConfig");
            SetHorizontalMargin = load_function<SetHorizontalMargin_t>("SetHorizontalMargin");
            SetVerticalMargin = load_function<SetVerticalMargin_t>("SetVerticalMargin");
            GetHorizontalMargin = load_function<GetHorizontalMargin_t>("GetHorizontalMargin");
            GetVerticalMargin = load_function<GetVerticalMargin_t>("GetVerticalMargin");
            BatchConvertEx = load_function<BatchConvertEx_t>("BatchConvertEx");
            SetWatermark = load_function<SetWatermark_t>("SetWatermarkW");
            SetWatermarkEx = load_function<SetWatermarkEx_t>("SetWatermarkExW");
            SetPaperSize = load_function<SetPaperSize_t>("SetPaperSize");
            GetPaperSize = load_function<GetPaperSize_t>("GetPaperSize");
            SetOrientation = load_function<SetOrientation_t>("SetOrientation");
            GetOrientation = load_function<GetOrientation_t>("GetOrientation");
            SetResolution = load_function<SetResolution_t>("SetResolution");
            GetResolution = load_function<GetResolution_t>("GetResolution");
            GetJPEGCompression = load_function<GetJPEGCompression_t>("GetJPEGCompression");
            SetJPEGCompression = load_function<SetJPEGCompression_t>("SetJPEGCompression");
            GetJPegLevel = load_function<GetJPegLevel_t>("GetJPegLevel");
            SetJPegLevel = load_function<SetJPegLevel_t>("SetJPegLevel");
            GetQualityLevel = load_function<GetQualityLevel_t>("GetQualityLevel");
            SetQualityLevel = load_function<SetQualityLevel_t>("SetQualityLevel");
            GetColor256Compression = load_function<GetColor256Compression_t>("GetColor256Compression");
            SetColor256Compression = load_function<SetColor256Compression_t>("SetColor256Compression");
            GetJPeg2000Compression = load_function<GetJPeg2000Compression_t>("GetJPeg2000Compression");
            SetJPeg2000Compression = load_function<SetJPeg2000Compression_t>("SetJPeg2000Compression");
            Lock = load_function<Lock_t>("LockW");
            Unlock = load_function<Unlock_t>("UnlockW");
            SetDocFileProps = load_function<SetDocFileProps_t>("SetDocFilePropsW");
            DocGetPageCount = load_function<DocGetPageCount_t>("DocGetPageCount");
            DocOpenForPrinting = load_function<DocOpenForPrinting_t>("DocOpenForPrintingW");
            DocSearchText = load_function<DocSearchText_t>("DocSearchTextW");
            DocClearBookmarks = load_function<DocClearBookmarks_t>("DocClearBookmarks");
            SetDocxSettings = load_function<SetDocxSettings_t>("SetDocxSettings");
            DocGetWarningLevel = load_function<DocGetWarningLevel_t>("DocGetWarningLevel");
            SetTitle = load_function<SetTitle_t>("SetTitleW");
            SetSubject = load_function<SetSubject_t>("SetSubjectW");
            SetCreator = load_function<SetCreator_t>("SetCreatorW");
            SetAuthor = load_function<SetAuthor_t>("SetAuthorW");
            SetKeywords = load_function<SetKeywords_t>("SetKeywordsW");
            DocSetTitle = load_function<DocSetTitle_t>("DocSetTitleW");
            DocSetSubject = load_function<DocSetSubject_t>("DocSetSubjectW");
            DocSetCreator = load_function<DocSetCreator_t>("DocSetCreatorW");
            DocSetAuthor = load_function<DocSetAuthor_t>("DocSetAuthorW");
            DocSetKeywords = load_function<DocSetKeywords_t>("DocSetKeywordsW");
            DocGetTitle = load_function<DocGetTitle_t>("DocGetTitleW");
            DocGetSubject = load_function<DocGetSubject_t>("DocGetSubjectW");
            DocGetCreator = load_function<DocGetCreator_t>("DocGetCreatorW");
            DocGetAuthor = load_function<DocGetAuthor_t>("DocGetAuthorW");
            DocGetKeywords = load_function<DocGetKeywords_t>("DocGetKeywordsW");
            SendMail = load_function<SendMail_t>("SendMailW");
            SendSmtpMail = load_function<SendSmtpMail_t>("SendSmtpMailW");
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected without an explicit Dispose.
        /// It frees only the unmanaged module handle and touches no other managed objects.
        /// </summary>
        ~CDIntfDll()
        {
            Dispose();
        }

        /// <summary>
        /// Frees the module and zeroes m_dll, so repeated calls, including the finalizer's after an
        /// explicit Dispose, do nothing further. After this the delegate fields still point into
        /// the freed module and must not be invoked.
        /// </summary>
        public void Dispose()
        {
            if (m_dll != IntPtr.Zero)
            {
                win32.FreeLibrary(m_dll);
                m_dll = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Builds the file name from this assembly's Major and Minor version numbers followed by
        /// "0", adding "_64" in 64-bit processes. Version 12.5 gives "cdintf1250.dll" in a 32-bit
        /// process and "cdintf1250_64.dll" in a 64-bit one.
        /// </summary>
        private String GetDefaultDllName()
        {
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // Major and Minor are joined as decimal text with no separator, so Major 12 and Minor
            // 5 give "125", and the trailing "0" makes "1250".
            String VerStr = version.Major.ToString() + version.Minor.ToString() + "0";
            // IntPtr.Size is 4 only in a 32-bit process, so the chosen file name always follows
            // the bitness of the running process.
            if (IntPtr.Size == 4)
                return "cdintf" + VerStr + ".dll";
            else
                return "cdintf" + VerStr + "_64.dll";
        }

        /// <summary>
        /// Resolves one export from m_dll by name and wraps it as a delegate of type T. The class
        /// constraint allows the as cast, and since the delegate is created from typeof(T), the
        /// cast succeeds for any delegate type passed.
        /// </summary>
        protected T load_function<T>(String name) where T : class
        {
            // The delegate's calling convention and string encoding come from T's
            // UnmanagedFunctionPointer attribute, not from the export. T and name must therefore
            // describe the same native signature.
            return Marshal.GetDelegateForFunctionPointer(win32.GetProcAddress(m_dll, name), typeof(T)) as T;
        }
    }
}
