/*
 * Wraps a native printer-driver library behind a designer-friendly component. The component holds
 * one loaded library object and one driver handle. UseDll or the first call that needs the library
 * loads it, DriverInit or PDFDriverInit obtains the handle, and most setters and getters then
 * forward that handle to the library. Calls made without a handle return a neutral value instead.
 * CaptureEvents creates a hidden message window, the nested EventMonitor, and tells the driver to
 * send it a registered window message. EventMonitor decodes each message and raises the matching
 * public event. Dispose stops capture, ends the driver, and releases the library, in that order.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace CDIntf
{
	/// <summary>
	/// CDIntfControl encapsulates Common Driver.
	/// </summary>
	public class CDIntfControl : System.ComponentModel.Component
	{

		/// <summary>
		/// Flag bit inside the driver's "Options" integer. CaptureEvents ORs it in to turn message
		/// broadcasting on and masks it out to turn it off, leaving the other option bits as they
		/// were.
		/// </summary>
		private const uint BroadcastMessages	= (uint)acFileNameOptions.acBroadcastMessages;

		/// <summary>
		/// Loaded library wrapper. It is null until UseDll or EnsureCDIntfIsLoaded runs, and it is
		/// set back to null after it is disposed, so a null check tells whether a library is
		/// currently held.
		/// </summary>
		protected CDIntfNet.CDIntfDll CDintfDll;
		/// <summary>
		/// Driver handle returned by DriverInit or PDFDriverInit. IntPtr.Zero means no driver is
		/// open, and nearly every handle-based member tests for it first.
		/// </summary>
		private IntPtr hintf;

		/// <summary>
		/// Designer constructor. Adding the component to the container lets the container dispose
		/// it, which in turn runs the Dispose override below.
		/// </summary>
		public CDIntfControl(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			
		}


		/// <summary>
		/// The library is not loaded here. It is loaded lazily, so a caller can pick a specific
		/// library with UseDll before the first driver call.
		/// </summary>
		public CDIntfControl()
		{
			fCapture = false;
		}

		public void UseDll(string cdintfDllName)
		{
			// If a library has already been loaded, dispose of it before
			// loading the requested one.
			if (CDintfDll != null)
			{
				CDintfDll.Dispose();
				CDintfDll = null;
			}
			// Constructs the wrapper for the named library. Any failure to load it surfaces from
			// this constructor, after the old wrapper has already been disposed and cleared.
			CDintfDll = new CDIntfNet.CDIntfDll(cdintfDllName);
		}
		// Attempt to load the Cdintf Dll. It should have already been specified
		// in UseDll but if not we pass an empty name
		protected void EnsureCDIntfIsLoaded()
		{
			// Only members that reach the library before or without a driver handle call this,
			// such as the init methods, error text, and the device-context and mail helpers.
			if (CDintfDll == null)
			UseDll("");
		}
		//---------------------------------
		// Load the printer driver
		//---------------------------------
		public bool DriverInit(string PrinterName)
		{
			EnsureCDIntfIsLoaded();
			// The returned handle replaces whatever hintf held. A zero result means initialization
			// failed, and every later handle-checked call then falls back to its default.
			hintf = CDintfDll.DriverInit(PrinterName);
			if (hintf != IntPtr.Zero) 
			{
				return true;
			} 
			else 
			{
				return false;
			}
		}

		/// <summary>
		/// Safe to call repeatedly: after the first call hintf is zero and nothing is sent to the
		/// library. It reports true whether or not a handle was open.
		/// </summary>
		public bool DriverEnd()
		{
			if (hintf != IntPtr.Zero) 
			{
				CDintfDll.DriverEnd(hintf);
				// Clearing the handle makes later property reads return their zero or null
				// defaults, and keeps the call from Dispose from ending the driver a second time.
				hintf = IntPtr.Zero;
			}
			return true;
		}

		/// <summary>
		/// Same flow as DriverInit, but it obtains the handle through the library's PDF-specific
		/// init entry; success again means a non-zero handle.
		/// </summary>
		public bool PDFDriverInit(string PrinterName)
		{
			EnsureCDIntfIsLoaded();
			hintf = CDintfDll.PDFDriverInit(PrinterName);
			if (hintf != IntPtr.Zero) 
			{
				return true;
			} 
			else 
			{
				return false;
			}
		}
		//-----------------------------------------
		// Printer Setting
		//-----------------------------------------
		public acFileNameOptions FileNameOptions
		{
			get
			{
				// The raw integer is cast to the flags enum as is. Without a handle
				// GetPrinterParamInt yields 0, so the property reads as no options set.
				return (acFileNameOptions)GetPrinterParamInt("Options");
			}
			set
			{
                SetPrinterParamInt("Options", (int)value);
            }
        }

        public acFileNameOptions2 FileNameOptions2
        {
            get
            {
                // Mirrors FileNameOptions for the second options word, stored under the "Options2"
                // parameter name.
                return (acFileNameOptions2)GetPrinterParamInt("Options2");
            }
            set
            {
                SetPrinterParamInt("Options2", (int)value);
            }
        }

        public bool UseGetAvailableData
        {
            get
            {
                // Reads the whole Options2 word and tests the single flag. With no handle the word
                // is 0, so this reports false.
                if ((FileNameOptions2 & acFileNameOptions2.UseGetAvailableData) == 0)
                {
                    return false;
                }
                return true;
            }
            set
            {
                // Read-modify-write, so the other Options2 bits are kept. For example, if Options2
                // reads as the flag plus one other bit, setting false clears only the flag and
                // writes the other bit back.
                int newOptions = ((int)(FileNameOptions2));
                if (value == true)
                {
                    newOptions |= (int)(acFileNameOptions2.UseGetAvailableData);
                }
                else
                {
                    newOptions &= ~(int)(acFileNameOptions2.UseGetAvailableData);
                }
                SetPrinterParamInt("Options2", newOptions);
            }
        }

        public string DefaultDirectory
        {
            get 
            {
                // Backed by the driver's "File Location" string parameter. It returns null when no
                // driver handle is held.
                return GetPrinterParamString("File Location");
            }
            set
            {
                SetPrinterParamString("File Location",value);
            }
        }

        public string DefaultFileName
        {
            get 
            {
                return GetPrinterParamString("File Name");
            }
            set
            {
                SetPrinterParamString("File Name",value);
            }
        }

        public bool SetPrinterParamString(string Name, string Value)
        {
            // Reports success only when a handle exists and the library returns non-zero.
            if (hintf == IntPtr.Zero)  return false;

            return CDintfDll.SetPrinterParamStr(hintf, Name, Value) != 0;
        }

        public string GetPrinterParamString(string Name)
        {
            // Null signals that no driver is open, which callers can tell apart from an empty
            // value.
            if (hintf == IntPtr.Zero)  return null;

            StringBuilder buf;
            try
            {
                buf = new StringBuilder(512);
                // Passes the builder's capacity as the limit, so the library writes at most that
                // many characters into the 512-character buffer.
                CDintfDll.GetPrinterParamStr(hintf, Name, buf, buf.Capacity);
                return buf.ToString();
            }
            finally
            {
            }
        }

        public bool SetPrinterParamInt(string Name, int Value)
        {
            if (hintf == IntPtr.Zero)  return false;
            return CDintfDll.SetPrinterParamInt(hintf, Name, Value) != 0;
        }

        public int GetPrinterParamInt(string Name)
        {
            // A return of 0 cannot be told apart from a stored value of 0, so callers needing that
            // distinction should check the init result first.
            if (hintf == IntPtr.Zero) return 0;

            return CDintfDll.GetPrinterParamInt(hintf, Name);
        }

        public bool SetDefaultPrinter()
        {
            // Both default-printer calls need an open driver and treat a non-zero library result
            // as success.
            if (hintf == IntPtr.Zero) return false;
            return CDintfDll.SetDefaultPrinter(hintf) != 0;
        }

        public bool RestoreDefaultPrinter()
        {
            if (hintf == IntPtr.Zero) return false;
            return CDintfDll.RestoreDefaultPrinter(hintf) != 0;
        }

        //------------------------------------------
        // Requst for Print Monitoring
        //------------------------------------------
        public bool CaptureEvents(bool bCapture)
        {
            if (hintf == IntPtr.Zero) return false;

            // Captured once before any change, so both branches below only flip BroadcastMessages
            // and keep the other bits.
            uint CurrentOptions = (uint)GetPrinterParamInt("options");

            // Only a change of state does work. Asking for the state already in effect returns
            // true without touching the driver or the window.
            if (bCapture && !fCapture)
            {
                // The window must exist before SendMessagesTo, because its class name is what the
                // driver is told to target.
                eventMonitor = new CDIntfControl.EventMonitor(this);
                CDintfDll.SendMessagesTo(hintf, eventMonitor.ClassName);
                // Broadcasting is switched on only after the target window is registered, so the
                // driver has somewhere to send messages.
                SetPrinterParamInt("options", (int)(CurrentOptions | BroadcastMessages));
                fCapture = true;
            }
            else if (!bCapture && fCapture)
            {
                // Cleared first so WndProc stops raising events for any message that arrives while
                // capture is being torn down.
                fCapture = false;
                SetPrinterParamInt("options", (int)(CurrentOptions & ~BroadcastMessages));
                // An empty class name detaches the driver from the window before the window is
                // destroyed.
                CDintfDll.SendMessagesTo(hintf, "");
                try
                {
                    eventMonitor.DestroyHandle();
                }
                catch (InvalidCastException)
                {
                    // Mono's DestroyHandle fails on a window that is not a control's.
                    eventMonitor.ReleaseHandle();
                }
                // Dropping the reference lets a later CaptureEvents(true) build a fresh window.
                eventMonitor = null;
            }
            return true;
        }


        // EventMonitor is a nested class that encapsulates the details of
        // the message monitor.
        internal class EventMonitor:NativeWindow
        {

            /// <summary>
            /// Back-reference used to read fCapture and to raise the control's events.
            /// </summary>
            private CDIntfControl intfCtrl;
            /// <summary>
            /// Message id obtained from RegisterWindowMessage. The same string gives the same id in
            /// every process, so the driver and this window agree on it.
            /// </summary>
            private uint nEvent;
            /// <summary>
            /// Window class name of the hidden window, sent to the driver so it can find this
            /// window.
            /// </summary>
            public string ClassName;


            /// <summary>
            /// Event ids compared against the low 16 bits of WParam in WndProc.
            /// </summary>
            private const int DOCUMENTEVENT_STARTDOCPRE   = 5;
            private const int DOCUMENTEVENT_STARTDOCPOST  = 13;
            private const int DOCUMENTEVENT_STARTPAGE     = 6;
            private const int DOCUMENTEVENT_ENDPAGE       = 7;
            private const int DOCUMENTEVENT_ENDDOCPRE     = 8;
            private const int DOCUMENTEVENT_ENDDOCPOST    = 12; 
            private const int DOCUMENTEVENT_ENABLEDPRE    = 15;

            [DllImport("user32.dll", EntryPoint="RegisterWindowMessage")]
            private static extern uint RegisterWindowMessage(string Message);

            [DllImport("user32.dll", EntryPoint="GetClassName")]
            private static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);

            public EventMonitor(CDIntfControl CDintfCtrl)
            {
                intfCtrl = CDintfCtrl;
                nEvent = RegisterWindowMessage("PDF Driver Event");
                CreateParams cp = new CreateParams();
                // A default CreateParams makes a plain hidden window whose only job is to receive
                // the driver's messages. Mono's CreateHandle throws on a null caption.
                cp.Caption = "";
                // Creates the native window at once, so Handle is valid for the class-name lookup
                // that follows.
                CreateHandle(cp);
                
                /*  findout the windows class name of that 
                    window so that PDF pritner can send the
                    event messages to me. */
                StringBuilder ClassNameStr = new StringBuilder(256);
                // The capacity bounds how many characters GetClassName may write into the
                // 256-character buffer.
                GetClassName(this.Handle, ClassNameStr, ClassNameStr.Capacity);
                this.ClassName = ClassNameStr.ToString();
            }

            protected override void WndProc(ref System.Windows.Forms.Message aMessage)
            {
                // Default processing runs first for every message, so the window behaves normally
                // whatever the message is.
                base.WndProc(ref aMessage);

                // Check here to see if the event is one of our CD Driver Requests
                if ( (aMessage.Msg == nEvent) && intfCtrl.fCapture )
                {
                    // Split the WParam into the event id and its value
                    ushort PrinterEvent = (ushort)((int)aMessage.WParam & 0x00FFFF);
                    // Arithmetic shift yields the high word. For example, WParam 0x00030006 gives
                    // event 6 (DOCUMENTEVENT_STARTPAGE) and EventValue 3.
                    int EventValue =  ((int)aMessage.WParam >> 16);
                    // Passed to subscribers as a raw pointer; its meaning is left to each event
                    // handler.
                    IntPtr EventStr = aMessage.LParam;

                    switch(PrinterEvent)
                    {
                        // EnabledPre and StartDocPre carry no data. The remaining cases forward
                        // both EventValue and EventStr.
                        case DOCUMENTEVENT_ENABLEDPRE:
                            // If the one of the control's subscribers exist then invoke
                            // the event
                            if ( intfCtrl.EnabledPre != null ) 
                            {
                                intfCtrl.EnabledPre();
                            }
                            break;
                        case DOCUMENTEVENT_STARTDOCPRE:
                            // If the one of the control's subscribers exist then invoke
                            // the event
                            if ( intfCtrl.StartDocPre != null ) 
                            {
                                intfCtrl.StartDocPre();
                            }
                            break;
                        case DOCUMENTEVENT_STARTDOCPOST:
                            // If the one of the control's subscribers exist then invoke
                            // the event
                            if ( intfCtrl.StartDocPost != null ) 
                            {
                                intfCtrl.StartDocPost(EventValue, EventStr);
                            }
                            break;
                        case DOCUMENTEVENT_STARTPAGE:
                            // If the one of the control's subscribers exist then invoke
                            // the event
                            if ( intfCtrl.StartPage != null ) 
                            {
                                intfCtrl.StartPage(EventValue, EventStr);
                            }
                            break;
                        case DOCUMENTEVENT_ENDPAGE:
                            // If the one of the control's subscribers exist then invoke
                            // the event
                            if ( intfCtrl.EndPage != null ) 
                            {
                                intfCtrl.EndPage(EventValue, EventStr);
                            }
                            break;
                        case DOCUMENTEVENT_ENDDOCPRE:
                            // If the one of the control's subscribers exist then invoke
                            // the event
                            if ( intfCtrl.EndDocPre != null ) 
                            {
                                intfCtrl.EndDocPre(EventValue, EventStr);
                            }
                            break;
                        // Event ids with no matching case fall through the switch and are ignored.
                        case DOCUMENTEVENT_ENDDOCPOST:
                            // If the one of the control's subscribers exist then invoke
                            // the event (IF ANYONE IS LISTENING!!)
                            if ( intfCtrl.EndDocPost != null ) 
                            {
                                intfCtrl.EndDocPost(EventValue, EventStr);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Created by CaptureEvents(true) and set back to null when capture stops.
        /// </summary>
        private EventMonitor eventMonitor = null;
        /// <summary>
        /// Gates both CaptureEvents transitions and event dispatch in WndProc.
        /// </summary>
        private bool fCapture;




		//-----------------------------------
		// Document ImageOptions
		//-----------------------------------
		public int ImageOptions
		{
			get
			{
				if (hintf != IntPtr.Zero) 
				{
					// Same pattern as the other numeric settings: forward to the library when a
					// handle exists, read 0 otherwise, and drop writes silently.
					return CDintfDll.GetImageOptions(hintf);
				} 
				else 
				{
					return 0;
				}
			}
			set
			{
				if (hintf != IntPtr.Zero) 
				{
					CDintfDll.SetImageOptions(hintf, value);
				}
			}
		}

		//-----------------------------------
		// Document PrinterLanguage
		//-----------------------------------
		public int PrinterLanguage
		{
			get
			{
				if (hintf != IntPtr.Zero) 
				{
					return CDintfDll.GetPrinterLanguage(hintf);
				} 
				else 
				{
					return 0;
				}
			}
			set
			{
				if ( hintf != IntPtr.Zero) 
				{
					CDintfDll.SetPrinterLanguage(hintf, value);
				}
			}
		}
        //-----------------------------------
        // GetLastErrorMsg
        //-----------------------------------
        public string GetLastErrorMsg()
        {
            StringBuilder buf;
            try
            {
                // Needs only the library, not a driver handle, so it can report why DriverInit
                // failed.
                EnsureCDIntfIsLoaded();
                buf = new StringBuilder(1024);
                CDintfDll.GetLastErrorMsg(buf, buf.Capacity);
                return buf.ToString();
            }
            finally
            {
            }
        }

        //-------------------------------------
		// Bookmark and HyperLink function
		//-------------------------------------
		public int SetBookmark(IntPtr hDC, int Parent, string Title)
		{
			EnsureCDIntfIsLoaded();
			// These helpers work on a device context supplied by the caller rather than on hintf,
			// so they need no prior DriverInit.
			return CDintfDll.SetBookmark(hDC, Parent, Title);
		}

		public int SetHyperLink(IntPtr hDC, string Url)
		{
			EnsureCDIntfIsLoaded();
			return CDintfDll.SetHyperLink(hDC, Url);
		}

        //-------------------------------------
        // OCG (Optional Content Group) support
        //-------------------------------------
        public int SetLayer(IntPtr hDC, string LayerInfo)
        {
            EnsureCDIntfIsLoaded();
            return CDintfDll.SetLayer(hDC, LayerInfo);
        }

        //-------------------------------------
        // Set MarkedContent
        //-------------------------------------
        public int SetMarkedContent(IntPtr hDC, string MarkedContent)
        {
            EnsureCDIntfIsLoaded();
            return CDintfDll.SetMarkedContent(hDC, MarkedContent);
        }

		//-----------------------------------------
		// PDF policy setting
		//-----------------------------------------
        public int SetAlphaLevel(IntPtr hDC, int StrokeAlpha, int FillAlpha)
		{
			EnsureCDIntfIsLoaded();
			return CDintfDll.SetAlphaLevel(hDC,StrokeAlpha, FillAlpha);
		}

        //-----------------------------------------
        // Printer commands
        //-----------------------------------------
        public bool EnablePrinter(string Company, string Code)
        {
            if (hintf == IntPtr.Zero) return false;

            // Unlike the other boolean wrappers, only a strictly positive result counts as success
            // here.
            return CDintfDll.EnablePrinter(hintf, Company, Code) > 0;
        }

		public void SetSimPostscript(bool SimPostscriptValue)
		{
			EnsureCDIntfIsLoaded();
			// Loads the library if needed and passes hintf as it stands, with no zero check.
			CDintfDll.SetSimPostscript(hintf, SimPostscriptValue);
		}
		public bool SetDefaultConfig()
		{
			if (hintf == IntPtr.Zero) return false;
			// Non-zero from the library means success; without a handle this returns false.
			return CDintfDll.SetDefaultConfig(hintf) != 0;
		}
        public int VerticalMargin
        {
            get
            {
                if (hintf != IntPtr.Zero)
                {
                    // Margin getters return 0 when no driver handle is held.
                    return CDintfDll.GetVerticalMargin(hintf);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (hintf != IntPtr.Zero)
                {
                    CDintfDll.SetVerticalMargin(hintf, value);
                }
            }
        }

        public int HorizontalMargin
        {
            get
            {
                if (hintf != IntPtr.Zero)
                {
                    return CDintfDll.GetHorizontalMargin(hintf);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (hintf != IntPtr.Zero)
                {
                    CDintfDll.SetHorizontalMargin(hintf, value);
                }
            }
        }
        //--------------------------------------------------
        // Batch Conversion
        //--------------------------------------------------
        public int BatchConvert(string Filename)
        {

            if (hintf == IntPtr.Zero) return 0;
            // Returns the library's result, or 0 when no driver handle is held.
            return CDintfDll.BatchConvertEx(hintf, Filename);
        }

        //------------------------------------
        // * Watermark :: Start
        //------------------------------------
        public int SetWatermark(string szWatermark, string szFont, int fontSize, int Orientation, int color, int xPos, int yPos, bool bForeground)
        {
            if (hintf == IntPtr.Zero) return 0;
            // Without a handle the call is skipped and 0 is returned; otherwise the library's
            // result passes through unchanged.
            return CDintfDll.SetWatermark(hintf, szWatermark, szFont, fontSize, Orientation, color, xPos, yPos, bForeground);
        }
        //---------------------------
        //  Use this API to apply 
        //  print text watermark and 
        //  print image watermark.
        //---------------------------
        public int SetWatermarkEx(string szWatermark, string szFont, int fontSize, int Orientation, int color, int xPos, int yPos, int Options, string szFileName)
        {
            if (hintf == IntPtr.Zero) return 0;
            // Same handle check as SetWatermark, with an options word and a file name in place of
            // the foreground flag.
            return CDintfDll.SetWatermarkEx(hintf, szWatermark, szFont, fontSize, Orientation, color, xPos, yPos, Options, szFileName);
        }

        //----------------------------
        // Set Paper Size
        // using the acPaperSizes enum
        //----------------------------
        public int SetPaperSize
        {
            get
            {
                if (hintf != IntPtr.Zero)
                {
                    // The getter reads back the current paper size from the driver, not just the
                    // last value written.
                    return CDintfDll.GetPaperSize(hintf);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (hintf != IntPtr.Zero)
                {
                    CDintfDll.SetPaperSize(hintf, value);
                }
            }
        }
        //--------------------------------
        // SetOrientation
        //--------------------------------
        public int SetOrientation
        {
            get
            {
                if (hintf != IntPtr.Zero)
                {
                    // Returns 0 when no driver handle is held.
                    return CDintfDll.GetOrientation(hintf);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (hintf != IntPtr.Zero)
                {
                    CDintfDll.SetOrientation(hintf, value);
                }
            }
        }
        //------------------------------------
        // Set JPEG Compression
        // using the acJPEGOptions enum
        //------------------------------------
        public int JPEGCompression
        {
            get 
            {
                if (hintf != IntPtr.Zero)
                {
                    // Without a driver handle the getter reads 0 and the setter does nothing, as
                    // with the other numeric settings.
                    return CDintfDll.GetJPEGCompression(hintf); 
                }
                else
                {
                    return 0;
                }
            }
            set 
            {
                if (hintf != IntPtr.Zero)
                {
                    CDintfDll.SetJPEGCompression(hintf, value); 
                }
            }
        }
        //--------------------------------
        // Set JPegLevel
        //--------------------------------
        public int JPegLevel
        {
            get 
            {
                if (hintf != IntPtr.Zero)
                {
                    // Follows the same zero-handle rules as JPEGCompression.
                    return CDintfDll.GetJPegLevel(hintf); 
                }
                else
                {
                    return 0;
                }
            }
            set 
            {
                if (hintf != IntPtr.Zero)
                {
                    CDintfDll.SetJPegLevel(hintf, value); 
                }
            }
        }

        //--------------------------------
        // Set Resolution
        //--------------------------------
        public int Resolution
        {
            get 
            {
                if (hintf != IntPtr.Zero)
                {
                    // Follows the same zero-handle rules as JPEGCompression.
                    return CDintfDll.GetResolution(hintf); 
                }
                else
                {
                    return 0;
                }
            }
            set 
            {
                if (hintf != IntPtr.Zero)
                {
                    CDintfDll.SetResolution(hintf, value); 
                }
            }
        }

        //--------------------------------
        // Set Docx Settings File
        //--------------------------------
        public bool SetDocxSettings(string settingsFile)
        {
            if (hintf != IntPtr.Zero)
            {
                int retValue = CDintfDll.SetDocxSettings(hintf, settingsFile);
                // Any non-negative library result counts as success, so 0 is success here, unlike
                // the != 0 checks elsewhere.
                return retValue >= 0;
            }
            else
            {
                return false;

            }
        }



        //--------------------------------
        // Set Document Title
        //--------------------------------
        public string Title
        {
            set 
            {
                // The document-info properties are write-only, and each write is silently dropped
                // when no driver is open.
                if (hintf != IntPtr.Zero) CDintfDll.SetTitle(hintf, value); 
            }
        }

        //--------------------------------
        // Set Document Subject
        //--------------------------------
        public string Subject
        {
            set 
            {
                if (hintf != IntPtr.Zero) CDintfDll.SetSubject(hintf, value); 
            }
        }

        //--------------------------------
        // Set Document Creator
        //--------------------------------
        public string Creator
        {
            set 
            {
                if (hintf != IntPtr.Zero) CDintfDll.SetCreator(hintf, value); 
            }
        }

        //--------------------------------
        // Set Document Author
        //--------------------------------
        public string Author
        {
            set 
            {
                if (hintf != IntPtr.Zero) CDintfDll.SetAuthor(hintf, value); 
            }
        }

        //--------------------------------
        // Set Document Keywords
        //--------------------------------
        public string Keywords
        {
            set 
            {
                if (hintf != IntPtr.Zero) CDintfDll.SetKeywords(hintf, value); 
            }
        }

        //---------------------------------
        // Send the document via Mail API
        //---------------------------------
        public int SendMail(string to, string cc, string bcc, string subject, string message, string filenames, int options)
        {
            // The mail calls need no driver handle, only the loaded library.
            EnsureCDIntfIsLoaded();
            return CDintfDll.SendMail(to, cc, bcc, subject, message, filenames, options); 
        }

        //---------------------------------
        // Send Mail using SMTP server
        //---------------------------------
        public int SendSmtpMail(string hostname, long port, string from, string to, string cc, string bcc, string subject, string message, string filenames)
        {
            EnsureCDIntfIsLoaded();
            // Like SendMail, this needs only the loaded library.
            return CDintfDll.SendSmtpMail(hostname, port, from, to, cc, bcc, subject, message, filenames); 
        }

		/// <summary>
		/// The order matters: capture is stopped while the driver handle and library still exist,
		/// then the handle is ended, and only then is the library released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{

				// Unsubscribe from broadcast messages, if we are subscribed
				if (fCapture) 
				{
					CaptureEvents(false);
				}
				DriverEnd();
				if (CDintfDll != null)
				{
					CDintfDll.Dispose();
					CDintfDll = null;
				}
			}
			base.Dispose(disposing);
		}
		
        /// <summary>
        /// Raised on the hidden window's thread from EventMonitor.WndProc, and only while capture
        /// is on.
        /// </summary>
        public event eveEnabledPre EnabledPre;
        public event eveStartDocPre StartDocPre;
		public event eveStartDocPost StartDocPost;
		public event eveEndDocPre EndDocPre;
		public event eveEndDocPost EndDocPost;
		public event eveStartPage StartPage;
		public event eveEndPage EndPage;
	}
}
