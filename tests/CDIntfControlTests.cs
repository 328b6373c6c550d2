/*
 * Exercises CDIntfControl against the printers and folders that StandIn provides. Each test
 * connects one or more controls, changes settings or converts a small text file, then checks the
 * return codes, the stored parameters, the written PDF (opened with PDFDocumentControl), or the
 * raised events. Settings are stored per printer and shared by every control connected to it, so
 * Connect resets them to defaults before each use. Mail tests check the .eml file written to
 * StandIn.MailFolder, or a tiny SMTP server run on a loopback socket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CDIntf;
using Xunit;

namespace Tests
{
    public class CDIntfControlTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so StandIn.Load runs before each one.
        /// </summary>
        public CDIntfControlTests() { StandIn.Load(); }

        /// <summary>A control connected to the stand-in PDF printer, its settings back at their defaults.</summary>
        private static CDIntfControl Connect(string printerName = StandIn.Printer)
        {
            // SetDefaultConfig matters because settings live with the printer, not the control,
            // and would otherwise carry over from earlier tests or other controls.
            var printer = new CDIntfControl();
            Assert.True(printer.DriverInit(printerName));
            Assert.True(printer.SetDefaultConfig());
            return printer;
        }

        /// <summary>Points the printer's output at folder/name.pdf, with no prompt.</summary>
        private static string OutputTo(CDIntfControl printer, string folder, string name = "out.pdf")
        {
            // Callers get back the full path so they can open the PDF afterwards; converting again
            // with the same settings writes over that same file.
            printer.DefaultDirectory = folder;
            printer.DefaultFileName = name;
            printer.FileNameOptions = acFileNameOptions.acNoPrompt | acFileNameOptions.acUseFileName;
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// Always writes in.txt, so a second call in the same folder replaces the first file's
        /// text.
        /// </summary>
        private static string TextFile(string folder, string text)
        {
            string path = Path.Combine(folder, "in.txt");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void UseDllLoadsTheNamedEngineAndAMissingOneThrows()
        {
            using (var printer = new CDIntfControl())
            {
                // The named engine must load for DriverInit to succeed; a name that cannot be
                // loaded throws a plain Exception whose message embeds the name exactly as given.
                printer.UseDll("cdintf600_64.dll");
                Assert.True(printer.DriverInit(StandIn.Printer));
                Assert.True(printer.DriverEnd());
                var error = Assert.Throws<Exception>(() => printer.UseDll("cdintf-missing.dll"));
                Assert.Equal("The dll cdintf-missing.dll was not found or failed to load", error.Message);
            }
        }

        [Fact]
        public void DriverInitConnectsByTheDefaultEngineAndAnUnknownPrinterFails()
        {
            using (var printer = new CDIntfControl())
            {
                // An error message is available even before any call has been made.
                Assert.NotNull(printer.GetLastErrorMsg());
                Assert.True(printer.PDFDriverInit(StandIn.Printer));
                Assert.True(printer.DriverEnd());
                // A failed connect records an error message that contains the printer name.
                Assert.False(printer.DriverInit("No Such Printer"));
                Assert.Contains("No Such Printer", printer.GetLastErrorMsg());
            }
        }

        [Fact]
        public void WithoutAPrinterSettingsGiveFalseNullAndZero()
        {
            using (var printer = new CDIntfControl())
            {
                // Once connecting fails, every setter returns false, getters give null or 0, and a
                // property write such as Resolution is dropped rather than stored.
                Assert.False(printer.DriverInit("No Such Printer"));
                Assert.False(printer.SetPrinterParamString("File Name", "x.pdf"));
                Assert.Null(printer.DefaultFileName);
                Assert.False(printer.SetPrinterParamInt("Options", 1));
                Assert.Equal(0, printer.GetPrinterParamInt("Options"));
                Assert.False(printer.SetDefaultPrinter());
                Assert.False(printer.CaptureEvents(true));
                Assert.False(printer.SetDocxSettings("/"));
                Assert.False(printer.EnablePrinter("Company", "Code"));
                // With no printer, BatchConvert gives 0 pages; a missing input file on a connected
                // printer gives a negative result instead.
                Assert.Equal(0, printer.BatchConvert("/etc/hostname"));
                printer.Resolution = 600;
                Assert.Equal(0, printer.Resolution);
            }
        }

        [Fact]
        public void PrinterSettingsAreKeptPerPrinterWithNamesWithoutCase()
        {
            // Both controls connect to the same printer, so a setting made through one is read
            // back through the other.
            using (var printer = Connect())
            using (var second = Connect())
            {
                printer.DefaultDirectory = "/tmp/out";
                printer.DefaultFileName = "report.pdf";
                printer.FileNameOptions = acFileNameOptions.acNoPrompt | acFileNameOptions.acUseFileName;
                printer.FileNameOptions2 = acFileNameOptions2.PreviewPDF;
                Assert.True(printer.SetPrinterParamString("Custom", "value"));
                Assert.Equal("/tmp/out", second.DefaultDirectory);
                // DefaultFileName is stored as the "File Name" parameter, and parameter names
                // match regardless of case.
                Assert.Equal("report.pdf", second.GetPrinterParamString("FILE NAME"));
                Assert.Equal("value", second.GetPrinterParamString("custom"));
                Assert.Equal(acFileNameOptions.acNoPrompt | acFileNameOptions.acUseFileName, second.FileNameOptions);
                // FileNameOptions is the "Options" parameter, and acNoPrompt | acUseFileName reads
                // back as 3.
                Assert.Equal(3, second.GetPrinterParamInt("options"));

                Assert.False(printer.UseGetAvailableData);
                // UseGetAvailableData only sets or clears its own bit in FileNameOptions2, so
                // PreviewPDF stays set.
                printer.UseGetAvailableData = true;
                Assert.True(printer.UseGetAvailableData);
                Assert.Equal(acFileNameOptions2.PreviewPDF | acFileNameOptions2.UseGetAvailableData, printer.FileNameOptions2);
                printer.UseGetAvailableData = false;
                Assert.Equal(acFileNameOptions2.PreviewPDF, printer.FileNameOptions2);
            }
        }

        [Fact]
        public void SetDefaultPrinterAndRestoreDefaultPrinter()
        {
            using (var printer = Connect(StandIn.OtherPrinter))
            {
                // SetDefaultPrinter saves the previous default, and only the first
                // RestoreDefaultPrinter after it succeeds; the test expects a second restore to
                // fail.
                Assert.True(printer.SetDefaultPrinter());
                Assert.True(printer.RestoreDefaultPrinter());
                Assert.False(printer.RestoreDefaultPrinter());
            }
        }

        [Fact]
        public void PageAndImageSettingsAreKeptUntilSetDefaultConfig()
        {
            string folder = StandIn.NewFolder();
            using (var printer = Connect())
            {
                printer.ImageOptions = 5;
                printer.PrinterLanguage = 9;
                printer.VerticalMargin = 20;
                printer.HorizontalMargin = 30;
                printer.SetPaperSize = 9;
                printer.SetOrientation = 2;
                printer.JPEGCompression = 1;
                printer.JPegLevel = 7;
                printer.Resolution = 600;
                // Every value written is read back unchanged; no range check or rounding is
                // applied to these numbers.
                Assert.Equal(new[] { 5, 9, 20, 30, 9, 2, 1, 7, 600 }, new[] { printer.ImageOptions, printer.PrinterLanguage,
                    printer.VerticalMargin, printer.HorizontalMargin, printer.SetPaperSize, printer.SetOrientation,
                    printer.JPEGCompression, printer.JPegLevel, printer.Resolution });
                printer.SetSimPostscript(true);
                // SetSimPostscript(true) is stored as the integer parameter SimPostscript with
                // value 1.
                Assert.Equal(1, printer.GetPrinterParamInt("SimPostscript"));
                // SetDocxSettings fails for a path that does not exist and succeeds for an
                // existing file.
                Assert.False(printer.SetDocxSettings(Path.Combine(folder, "missing.xml")));
                Assert.True(printer.SetDocxSettings(TextFile(folder, "<settings/>")));

                // SetDefaultConfig sets the image, resolution, JPEG, paper and SimPostscript
                // values back to 0.
                Assert.True(printer.SetDefaultConfig());
                Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { printer.ImageOptions, printer.Resolution, printer.JPegLevel, printer.SetPaperSize,
                    printer.GetPrinterParamInt("SimPostscript") });
            }
        }

        [Fact]
        public void DocumentInfoAndWatermarkGoIntoThePrintedDocument()
        {
            string folder = StandIn.NewFolder();
            using (var printer = Connect())
            using (var document = new PDFDocumentControl())
            {
                string output = OutputTo(printer, folder);
                printer.Title = "The title";
                printer.Subject = "The subject";
                printer.Creator = "The creator";
                printer.Author = "The author";
                printer.Keywords = "key words";
                Assert.Equal(1, printer.SetWatermark("DRAFT", "Courier", 12, 0, 0, 0, 0, true));
                // The single form feed splits the text into two pages, so 2 is expected.
                Assert.Equal(2, printer.BatchConvert(TextFile(folder, "first\fsecond")));

                Assert.True(document.Open(output, null));
                // The document info set on the printer must appear as the PDF's own metadata.
                Assert.Equal(new[] { "The title", "The subject", "The creator", "The author", "key words" },
                    new[] { document.Title, document.Subject, document.Creator, document.Author, document.Keywords });
                int page = 0;
                double x = 0, y = 0;
                // The watermark is expected on page 2 as well, so it is applied to every page and
                // not only the first.
                Assert.True(document.SearchText(2, "DRAFT", ref page, ref x, ref y));
                Assert.Equal(2, page);

                // An empty watermark text through SetWatermarkEx clears the earlier watermark, so
                // the next output, written to the same file, has no DRAFT text.
                Assert.Equal(1, printer.SetWatermarkEx("", "Courier", 12, 0, 0, 0, 0, 0, ""));
                Assert.Equal(1, printer.BatchConvert(TextFile(folder, "plain")));
                Assert.True(document.Open(output, null));
                Assert.False(document.SearchText(1, "DRAFT", ref page, ref x, ref y));
            }
        }

        [Fact]
        public void BatchConvertPrintsTextInPagesAndAMissingFileFails()
        {
            string folder = StandIn.NewFolder();
            using (var printer = Connect())
            {
                var lines = new StringBuilder();
                // The 60 lines are expected to fill two pages, and the form feed starts a third,
                // giving 3.
                for (int i = 1; i <= 60; i++) lines.Append("line " + i + "\n");
                string input = TextFile(folder, lines + "\fafter a form feed");
                Assert.Equal(3, printer.BatchConvert(input));
                // With no file name set, the output is named after the input, here in.pdf beside
                // in.txt.
                Assert.True(File.Exists(Path.Combine(folder, "in.pdf")));
                Assert.True(printer.BatchConvert(Path.Combine(folder, "missing.txt")) < 0);
            }
        }

        [Fact]
        public void CaptureEventsRaisesTheEventsInOrderWithTheJobAndDeviceContext()
        {
            string folder = StandIn.NewFolder();
            using (var printer = Connect())
            {
                OutputTo(printer, folder);
                var events = new List<string>();
                printer.EnabledPre += () => events.Add("EnabledPre");
                printer.StartDocPre += () => events.Add("StartDocPre");
                printer.StartDocPost += (job, dc) => events.Add("StartDocPost " + job + " " + dc);
                printer.StartPage += (job, dc) => events.Add("StartPage " + job + " " + dc);
                printer.EndPage += (job, dc) => events.Add("EndPage " + job + " " + dc);
                printer.EndDocPre += (job, dc) => events.Add("EndDocPre " + job + " " + dc);
                printer.EndDocPost += (job, dc) => events.Add("EndDocPost " + job + " " + dc);

                Assert.True(printer.CaptureEvents(true));
                // A second CaptureEvents(true) still returns true, and capture adds
                // acBroadcastMessages to FileNameOptions without touching the other flags.
                Assert.True(printer.CaptureEvents(true));
                Assert.Equal(acFileNameOptions.acNoPrompt | acFileNameOptions.acUseFileName | acFileNameOptions.acBroadcastMessages, printer.FileNameOptions);
                Assert.Equal(2, printer.BatchConvert(TextFile(folder, "one\ftwo")));
                // Events arrive asynchronously, so Pump waits for them: one each of EnabledPre,
                // StartDocPre, StartDocPost, EndDocPre and EndDocPost, plus StartPage and EndPage
                // for each of the two pages, gives 9.
                Assert.True(StandIn.Pump(() => events.Count == 9));
                // The job id and device context are taken from StartDocPost, so the order check
                // also proves that every later event carries the same pair.
                string first = events[2].Substring("StartDocPost ".Length);
                Assert.Equal(new[] { "EnabledPre", "StartDocPre", "StartDocPost " + first, "StartPage " + first, "EndPage " + first,
                    "StartPage " + first, "EndPage " + first, "EndDocPre " + first, "EndDocPost " + first }, events);

                Assert.True(printer.CaptureEvents(false));
                // Turning capture off is also repeatable, and removes only the acBroadcastMessages
                // flag.
                Assert.True(printer.CaptureEvents(false));
                Assert.Equal(acFileNameOptions.acNoPrompt | acFileNameOptions.acUseFileName, printer.FileNameOptions);
                events.Clear();
                Assert.Equal(1, printer.BatchConvert(TextFile(folder, "three")));
                // No condition is expected to become true here; Pump just gives late events time
                // to arrive before checking that none came.
                StandIn.Pump(() => events.Count > 0, 500);
                Assert.Empty(events);
            }
        }

        [Fact]
        public void DeviceContextCallsAddToTheJobsOutput()
        {
            string folder = StandIn.NewFolder();
            using (var printer = Connect())
            using (var document = new PDFDocumentControl())
            {
                string output = OutputTo(printer, folder);
                IntPtr dc = IntPtr.Zero;
                // The device context is only known from the StartDocPost event, so capture must be
                // on before converting.
                printer.StartDocPost += (job, hDC) => dc = hDC;
                Assert.True(printer.CaptureEvents(true));
                Assert.Equal(1, printer.BatchConvert(TextFile(folder, "text")));
                Assert.True(StandIn.Pump(() => dc != IntPtr.Zero));

                // The first two bookmark calls are expected to return 1 and 2, while the
                // hyperlink, layer, marked content and alpha calls return 0; a device context that
                // belongs to no job gives a negative result.
                Assert.Equal(1, printer.SetBookmark(dc, 0, "Top"));
                Assert.Equal(2, printer.SetBookmark(dc, 1, "Child"));
                Assert.Equal(0, printer.SetHyperLink(dc, "http://example.invalid/"));
                Assert.Equal(0, printer.SetLayer(dc, "Layer"));
                Assert.Equal(0, printer.SetMarkedContent(dc, "Marked"));
                Assert.Equal(0, printer.SetAlphaLevel(dc, 128, 255));
                Assert.True(printer.SetBookmark(new IntPtr(12345), 0, "Nowhere") < 0);

                // The test expects these calls, made after BatchConvert has returned, to have been
                // written into that job's output file.
                string written = File.ReadAllText(output);
                Assert.Contains("Child", written);
                Assert.Contains("http://example.invalid/", written);
                Assert.Contains("Layer", written);
                Assert.Contains("Marked", written);
                Assert.True(document.Open(output, null));
                // Splitting is expected to name each part after its marked content, giving
                // part-Marked.pdf.
                Assert.True(document.SplitXY(Path.Combine(folder, "part-"), 0, 0));
                Assert.True(File.Exists(Path.Combine(folder, "part-Marked.pdf")));
            }
        }

        [Fact]
        public void EnablePrinterIsAlwaysRefused()
        {
            using (var printer = Connect())
            {
                // Refused even on a connected printer, unlike the failure in the no-printer test.
                Assert.False(printer.EnablePrinter("Company", "Code"));
            }
        }

        [Fact]
        public void SendMailWritesTheMessageWithItsAttachments()
        {
            string folder = StandIn.NewFolder();
            string attachment = TextFile(folder, "attached text");
            using (var printer = new CDIntfControl())
            {
                // Files are counted first because the mail folder is shared across tests and may
                // already hold messages.
                int before = Directory.GetFiles(StandIn.MailFolder).Length;
                Assert.Equal(0, printer.SendMail("to@example.invalid", "cc@example.invalid", "", "Report", "Body text", attachment, 0));
                string[] mails = Directory.GetFiles(StandIn.MailFolder, "*.eml");
                Assert.Equal(before + 1, mails.Length);
                string mail = File.ReadAllText(mails[mails.Length - 1]);
                Assert.Contains("To: to@example.invalid", mail);
                Assert.Contains("Subject: Report", mail);
                // The attachment is expected to be embedded as Base64 of its bytes.
                Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("attached text")), mail);

                // Sending with no recipients at all is expected to give a negative result.
                Assert.True(printer.SendMail("", "", "", "Report", "Body", "", 0) < 0);
            }
        }

        [Fact]
        public async Task SendSmtpMailDeliversToEachRecipient()
        {
            // Port 0 lets the system choose a free port, which is then read back from the
            // listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Minimal SMTP server: it greets, answers 250 to HELO, MAIL, RCPT and the lone "."
            // that ends the message, 354 to DATA, and 221 to QUIT, and records every line it
            // receives.
            var session = Task.Run(() =>
            {
                var said = new StringBuilder();
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream))
                using (var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 ready");
                    // Message body lines get no reply, since a server answers only after the
                    // terminating dot; the loop also ends when the client closes the connection.
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        said.AppendLine(line);
                        if (line == "DATA") writer.WriteLine("354 go on");
                        else if (line == "QUIT") { writer.WriteLine("221 bye"); break; }
                        else if (line.StartsWith("HELO") || line.StartsWith("MAIL") || line.StartsWith("RCPT") || line == ".") writer.WriteLine("250 ok");
                    }
                }
                return said.ToString();
            });
            using (var printer = new CDIntfControl())
            {
                // The cc address must get its own RCPT TO command, alongside the to address.
                Assert.Equal(0, printer.SendSmtpMail("127.0.0.1", port, "from@example.invalid", "to@example.invalid",
                    "cc@example.invalid", "", "Report", "Body text", ""));
                // Awaiting the session ensures the whole conversation, through QUIT, was recorded
                // before it is inspected.
                string said = await session;
                Assert.Contains("MAIL FROM:<from@example.invalid>", said);
                Assert.Contains("RCPT TO:<to@example.invalid>", said);
                Assert.Contains("RCPT TO:<cc@example.invalid>", said);
                Assert.Contains("Subject: Report", said);
                Assert.Contains("Body text", said);
                listener.Stop();
            }
        }

        [Fact]
        public void DisposeStopsCaptureAndEndsTheDriver()
        {
            var printer = Connect();
            printer.FileNameOptions = acFileNameOptions.acNoPrompt;
            Assert.True(printer.CaptureEvents(true));
            // Dispose turns capture off, which removes acBroadcastMessages from the printer's
            // stored options, and ends the driver, so DefaultDirectory reads null afterwards.
            printer.Dispose();
            Assert.Null(printer.DefaultDirectory);
            using (var other = new CDIntfControl())
            {
                Assert.True(other.DriverInit(StandIn.Printer));
                // A fresh control on the same printer sees only acNoPrompt, which shows that
                // Dispose cleared the broadcast flag from the shared settings.
                Assert.Equal(acFileNameOptions.acNoPrompt, other.FileNameOptions);
            }
        }
    }
}
