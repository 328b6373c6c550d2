/*
 * Tests PDFDocumentControl against PDFs that each test first prints itself. Printed joins pages
 * with form feeds into a text file and batch-converts it on StandIn.Printer. Opened opens a file
 * and fails the test at once if that fails. FoundOn turns SearchText into a page number or 0. Out
 * reads a saved file as Latin-1 text so that markers inside it can be found with Contains. Results
 * are checked by page counts, text search, files on disk and strings in the saved output.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CDIntf;
using Xunit;

namespace Tests
{
    public class PDFDocumentControlTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test writes into its own new temp
        /// directory.
        /// </summary>
        private readonly string folder = StandIn.NewFolder();

        /// <summary>Prints pages of text lines on the stand-in PDF printer into folder/name.</summary>
        private string Printed(string name, params string[] pages)
        {
            // The extension is replaced: "three.pdf" gives three.txt here and three.pdf as the
            // returned path, both in folder.
            string input = Path.Combine(folder, Path.ChangeExtension(name, ".txt"));
            // A form feed separates pages, so three strings should print as three pages, which the
            // BatchConvert assertion checks.
            File.WriteAllText(input, string.Join("\f", pages));
            using (var printer = new CDIntfControl())
            {
                Assert.True(printer.DriverInit(StandIn.Printer));
                printer.SetDefaultConfig();
                Assert.Equal(pages.Length, printer.BatchConvert(input));
            }
            // The tests rely on the PDF being written beside the input with the same name, and
            // later Opened calls use this path.
            return Path.ChangeExtension(input, ".pdf");
        }

        /// <summary>
        /// The caller owns and disposes the returned document.
        /// </summary>
        private PDFDocumentControl Opened(string path, string password = null)
        {
            var document = new PDFDocumentControl();
            Assert.True(document.Open(path, password));
            return document;
        }

        /// <summary>
        /// Returns the page SearchText reports when it succeeds and 0 when it fails. The x and y
        /// positions are thrown away.
        /// </summary>
        private static int FoundOn(PDFDocumentControl document, string text, int start = 1)
        {
            int page = 0;
            double x = 0, y = 0;
            return document.SearchText(start, text, ref page, ref x, ref y) ? page : 0;
        }

        /// <summary>
        /// Latin-1 maps each byte to one char, so binary PDF, XPS or TIFF content still reads as
        /// text that can be searched for markers such as %CDR lines.
        /// </summary>
        private static string Out(string path) { return Encoding.GetEncoding("iso-8859-1").GetString(File.ReadAllBytes(path)); }

        [Fact]
        public void OpenCloseAndOpenForPrinting()
        {
            string three = Printed("three.pdf", "a1", "a2", "a3"), one = Printed("one.pdf", "b1");
            using (var document = Opened(three))
            {
                Assert.Equal(3, document.GetPageCount());
                // OpenForPrinting replaces the open document, so the count drops from 3 pages to
                // 1.
                Assert.True(document.OpenForPrinting(one, null, (uint)acFileNameOptions.acNoPrompt));
                Assert.Equal(1, document.GetPageCount());
                Assert.True(document.Close());
                // A second Close gives false because nothing is open, and Open on a missing file
                // also gives false.
                Assert.False(document.Close());
                Assert.False(document.Open(Path.Combine(folder, "missing.pdf"), null));
            }
        }

        [Fact]
        public void WithNoDocumentOpenEveryCallGivesFalseZeroOrNull()
        {
            using (var document = new PDFDocumentControl())
            {
                int page = 0;
                double x = 0, y = 0;
                // The calls are joined with ||, so the assertion fails if any one of them returns
                // true while no document is open.
                Assert.False(document.Save(Path.Combine(folder, "x.pdf")) || document.SaveEx("x.pdf", acDocSaveOptions.acFileSaveAll)
                    || document.Append("x.pdf", null) || document.AppendEx(IntPtr.Zero) || document.Merge("x.pdf", null, 1)
                    || document.MergeEx(IntPtr.Zero, 1) || document.Encrypt("o", "u", 0) || document.Linearize()
                    || document.Print(null, 1, 1, 1) || document.ExportToHTML("x.html", acHtmlExportOptions.acHtmlExportOptionsSinglePage)
                    || document.ExportToJPEG("x.jpg", 0) || document.GetAutoPrinting() || document.SetAutoPrinting(true)
                    || document.Split("x") || document.SetHyperLinkURL(1, 0, 0, 1, 1, "u") || document.SearchText(1, "a", ref page, ref x, ref y)
                    || document.AddFileAttachment("n", "f", "d", "t") || document.DigitalSignature("s", "r", "", "l", 1, 0, 0, 1, 1, 0));
                Assert.Equal(0, document.GetPageCount());
                Assert.Equal(0, document.GetWarningLevel());
                Assert.Equal(0, document.SetBookmarkXY(1, 0, 0, "b", 1));
                Assert.Null(document.Title);
                // These setters and void calls are only required not to throw when nothing is
                // open.
                document.Title = "ignored";
                document.Optimize(1);
                document.ClearBookmarks();
                document.AutoHyperlinks("");
                document.AutoBookmarks(1, "", 1);
            }
        }

        [Fact]
        public void SaveAndSaveExWriteTheDocument()
        {
            using (var document = Opened(Printed("doc.pdf", "a1", "a2")))
            {
                document.Title = "Saved title";
                string saved = Path.Combine(folder, "saved.pdf"), savedEx = Path.Combine(folder, "saved-ex.pdf");
                Assert.True(document.Save(saved));
                Assert.True(document.SaveEx(savedEx, acDocSaveOptions.acFileSavePDFA));
                // SaveEx writes its option into a %CDR saveoption marker, which is matched by the
                // enum's integer value.
                Assert.Contains("%CDR saveoption 0 " + (int)acDocSaveOptions.acFileSavePDFA + " ", Out(savedEx));
                // Saving into a folder that does not exist returns false.
                Assert.False(document.Save(Path.Combine(folder, "no-folder", "x.pdf")));
                // Reopening the saved copy shows that the page count, the new Title and the page
                // text all persisted.
                using (var again = Opened(saved))
                {
                    Assert.Equal(2, again.GetPageCount());
                    Assert.Equal("Saved title", again.Title);
                    Assert.Equal(2, FoundOn(again, "a2"));
                }
            }
        }

        [Fact]
        public void AppendAndMergeTakeTheOtherDocumentsPages()
        {
            string three = Printed("three.pdf", "a1", "a2", "a3"), one = Printed("one.pdf", "b1");
            using (var document = Opened(three))
            {
                // Appending the one-page file gives 4 pages, with b1 on the last one.
                Assert.True(document.Append(one, null));
                Assert.Equal(4, document.GetPageCount());
                Assert.Equal(4, FoundOn(document, "b1"));
                // AppendEx and MergeEx take a raw handle, which comes from the low-level
                // CDIntfDll. Its DocOpen returns 0 on success and fills other.
                var engine = new CDIntfNet.CDIntfDll();
                IntPtr other = IntPtr.Zero;
                Assert.Equal(0, engine.DocOpen(ref other, one, null));
                Assert.True(document.AppendEx(other));
                // AppendEx brings the count to 5, and MergeEx with options 0 leaves it at 5.
                Assert.True(document.MergeEx(other, 0));
                Assert.Equal(5, document.GetPageCount());
                engine.DocClose(other);
                // A failed append or merge leaves the page count at 5.
                Assert.False(document.Append(Path.Combine(folder, "missing.pdf"), null));
                Assert.False(document.Merge(Path.Combine(folder, "missing.pdf"), null, 3));
                Assert.Equal(5, document.GetPageCount());
            }
        }

        [Theory]
        [InlineData(1, true, false)]
        [InlineData(2, false, true)]
        [InlineData(3, true, true)]
        public void MergeOptionBitsAreRepeatAndAbove(int options, bool repeat, bool above)
        {
            string three = Printed("three.pdf", "a1", "a2", "a3"), one = Printed("one.pdf", "b1");
            using (var document = Opened(three))
            {
                Assert.True(document.Merge(one, null, options));
                // Merge lays the one-page file over the existing pages, so the count stays at 3.
                Assert.Equal(3, document.GetPageCount());
                // Bit 1 repeats the merged page, so b1 is found on page 3 only for options 1 and
                // 3, not for 2.
                Assert.Equal(repeat ? 3 : 0, FoundOn(document, "b1", 3));
                int page = 0;
                double x = 0, mergedY = 0, ownY = 0;
                Assert.True(document.SearchText(1, "b1", ref page, ref x, ref mergedY));
                Assert.True(document.SearchText(1, "a1", ref page, ref x, ref ownY));
                // "Above" is read here as the merged b1 having a smaller y than a1 on page 1. That
                // holds for options 2 and 3.
                Assert.Equal(above, mergedY < ownY);
            }
        }

        [Fact]
        public void EncryptedDocumentsNeedTheirPassword()
        {
            using (var document = Opened(Printed("doc.pdf", "secret text")))
            {
                string[] saved = { "40.pdf", "128.pdf", "256.pdf" };
                // Each Encrypt variant gets the same permissions value of -4, and each Save after
                // it writes a separately encrypted file.
                Assert.True(document.Encrypt("owner", "user", -4));
                Assert.True(document.Save(Path.Combine(folder, saved[0])));
                Assert.True(document.Encrypt128("owner", "user", -4));
                Assert.True(document.Save(Path.Combine(folder, saved[1])));
                Assert.True(document.Encrypt256("owner", "user", -4));
                Assert.True(document.Save(Path.Combine(folder, saved[2])));
                string first = Path.Combine(folder, saved[0]);
                // An encrypted file opens neither without a password nor with a wrong one, and
                // OpenForPrinting checks the password too.
                Assert.False(document.Open(first, null));
                Assert.False(document.Open(first, "wrong"));
                Assert.False(document.OpenForPrinting(first, "wrong", 0));
                foreach (string name in saved)
                {
                    string path = Path.Combine(folder, name);
                    // For all three saved files, the user password opens them and the owner
                    // password opens them for printing.
                    Assert.True(document.Open(path, "user"));
                    Assert.True(document.OpenForPrinting(path, "owner", 0));
                }
            }
        }

        [Fact]
        public void LinearizeAndOptimize()
        {
            using (var document = Opened(Printed("doc.pdf", "text")))
            {
                Assert.True(document.Linearize());
                document.Optimize(2);
                Assert.True(document.Save(Path.Combine(folder, "web.pdf")));
                string saved = Out(Path.Combine(folder, "web.pdf"));
                // The saved file carries the effects of both calls: a linearized marker and an
                // optimize marker with level 2.
                Assert.Contains("linearized", saved);
                Assert.Contains("%CDR optimize 0 2 ", saved);
            }
        }

        [Fact]
        public void BookmarksAreSetClearedAndMadeFromFirstLines()
        {
            using (var document = Opened(Printed("doc.pdf", "Chapter one", "Chapter two", "Chapter three")))
            {
                // The asserted return values restart at 1 after ClearBookmarks and reach 3 once
                // AutoBookmarks has run over the three pages.
                Assert.Equal(1, document.SetBookmarkXY(1, 72, 72, "First", 1));
                Assert.Equal(2, document.SetBookmarkXY(2, -1, -1, "Second", 2));
                document.ClearBookmarks();
                Assert.Equal(1, document.SetBookmarkXY(1, 0, 0, "Again", 1));
                document.ClearBookmarks();
                document.AutoBookmarks(1, "", 2);
                Assert.Equal(3, document.SetBookmarkXY(1, 0, 0, "After", 1));
                Assert.True(document.Save(Path.Combine(folder, "marked.pdf")));
                // AutoBookmarks takes its titles from page text; the saved file holds "Chapter
                // three" with the space written as %20.
                Assert.Contains("=Chapter%20three", Out(Path.Combine(folder, "marked.pdf")));
            }
        }

        [Fact]
        public void LinksAndMarkedContentGoOnTheirPages()
        {
            using (var document = Opened(Printed("doc.pdf", "see www.example.invalid now", "and ftp://example.invalid/x")))
            {
                Assert.True(document.SetHyperLinkURL(1, 0, 0, 100, 20, "http://example.invalid/"));
                // The document has only two pages, so a link on page 3 is refused.
                Assert.False(document.SetHyperLinkURL(3, 0, 0, 100, 20, "http://example.invalid/"));
                Assert.True(document.SetHyperLinkInternal(1, 0, 0, 100, 20, 2, 0, 0));
                Assert.True(document.SetMarkedContent(2, 10, 10, 50, 50, "Invoice"));
                document.AutoHyperlinks("");
                document.AutoHyperlinksEx("ftp", true);
                Assert.True(document.Save(Path.Combine(folder, "linked.pdf")));
                string saved = Out(Path.Combine(folder, "linked.pdf"));
                // The www and ftp targets show that AutoHyperlinks and AutoHyperlinksEx made links
                // from the printed text.
                Assert.Contains("=http://example.invalid/", saved);
                Assert.Contains("=www.example.invalid", saved);
                Assert.Contains("=ftp://example.invalid/x", saved);
                Assert.Contains("=Invoice", saved);
            }
        }

        [Fact]
        public void ExportsWriteTheirFiles()
        {
            using (var document = Opened(Printed("doc.pdf", "alpha  beta 1.5", "gamma & delta")))
            {
                string rtf = Path.Combine(folder, "doc.rtf"), text = Path.Combine(folder, "doc.txt"), html = Path.Combine(folder, "doc.html");
                // Each export is checked by a fixed part of its output rather than by a full
                // comparison.
                Assert.True(document.ExportToRTF(rtf, acRtfExportOptions.acRtfExportOptionsFullRTF, false));
                Assert.StartsWith("{\\rtf1", File.ReadAllText(rtf));
                Assert.True(document.ExportToRTF(text, acRtfExportOptions.acRtfExportOptionsText, true));
                // The plain-text form of ExportToRTF is read back as UTF-16. The two spaces
                // between alpha and beta become one tab.
                Assert.Contains("alpha\tbeta\t1.5", File.ReadAllText(text, Encoding.Unicode));
                Assert.True(document.ExportToHTML(html, acHtmlExportOptions.acHtmlExportOptionsSinglePage));
                // In HTML, & is written as the numeric entity &#38;.
                Assert.Contains("gamma &#38; delta", File.ReadAllText(html));
                // Multiple-page HTML numbers its files from the given name, so page.html gives
                // page1.html and page2.html. ExportToJPEG does the same with doc1.jpg and
                // doc2.jpg.
                Assert.True(document.ExportToHTMLEx(Path.Combine(folder, "page.html"), acHtmlExportOptions.acHtmlExportOptionsMultiplePages, "img", 150));
                Assert.True(File.Exists(Path.Combine(folder, "page1.html")) && File.Exists(Path.Combine(folder, "page2.html")));
                Assert.True(document.ExportToEXCEL(Path.Combine(folder, "doc.xml"), acExcelExportOptions.acExcelExportDecimalSeparator_Comma));
                // The comma decimal option writes 1.5 as 1,5 in the Excel XML.
                Assert.Contains("<Data ss:Type=\"String\">1,5</Data>", File.ReadAllText(Path.Combine(folder, "doc.xml")));
                Assert.True(document.ExportToXPS(Path.Combine(folder, "doc.xps"), acPDFOptimizeXPSLevels.acLineOptimization));
                Assert.Contains("Documents/1/Pages/2.fpage", Out(Path.Combine(folder, "doc.xps")));
                Assert.True(document.ExportToJPEG(Path.Combine(folder, "doc.jpg"), acJpegExportOptions.acJPegExportOptionsLow));
                Assert.True(File.Exists(Path.Combine(folder, "doc1.jpg")) && File.Exists(Path.Combine(folder, "doc2.jpg")));
                Assert.True(document.ExportToTIFF(Path.Combine(folder, "doc.tif"), acTIFFExportOptions.acTiffExportOptionsCCITTLow, acResolutionOptions.acDots72PerInch));
                // II* is the start of a little-endian TIFF header.
                Assert.StartsWith("II*", Out(Path.Combine(folder, "doc.tif")));
            }
        }

        [Fact]
        public void JpegAndTiffDefaultsBecomeTheirMediumPresets()
        {
            using (var document = Opened(Printed("doc.pdf", "page")))
            {
                Assert.True(document.ExportToJPEG(Path.Combine(folder, "page.jpg"), acJpegExportOptions.acJpegExportOptionsDefault));
                byte[] jpeg = File.ReadAllBytes(Path.Combine(folder, "page1.jpg"));
                // In a JFIF file, bytes 14 and 15 hold the horizontal density as a big-endian
                // value. For example, 0x01 and 0x2C give 1 << 8 | 44 = 300, which is what the
                // default preset must produce.
                Assert.Equal(300, jpeg[14] << 8 | jpeg[15]);
                Assert.True(document.ExportToTIFF(Path.Combine(folder, "page.tif"), acTIFFExportOptions.acTiffExportOptionsDefault, acResolutionOptions.acDots150PerInch));
                // The default TIFF option ends up recorded in the file as the CCITTMedium value.
                Assert.Contains("options=" + (int)acTIFFExportOptions.acTiffExportOptionsCCITTMedium, Out(Path.Combine(folder, "page.tif")));
            }
        }

        [Fact]
        public void DigitalSignaturesSignAndAMissingCertificateIsRefused()
        {
            string certificate = Path.Combine(folder, "signer.pfx");
            // The file is written so the certificate path exists; the missing path used below is
            // refused.
            File.WriteAllText(certificate, "certificate");
            using (var document = Opened(Printed("doc.pdf", "contract")))
            {
                Assert.True(document.DigitalSignature("Signer", "Approval", "", "Here", 1, 10, 10, 100, 40, 0));
                Assert.True(document.DigitalSignatureEx(certificate, "Approval", "", "Here", 1, 10, 10, 100, 40, 0, "File", "yyyy-MM-dd"));
                Assert.False(document.DigitalSignatureEx(Path.Combine(folder, "missing.pfx"), "Approval", "", "Here", 1, 10, 10, 100, 40, 0, "File", ""));
            }
        }

        [Fact]
        public void AttachmentsAreAddedExtractedAndDeleted()
        {
            string file = Path.Combine(folder, "data.bin"), saved = Path.Combine(folder, "attached.pdf"), target = StandIn.NewFolder();
            // The bytes include 0 and 255 so the extracted copy is compared over the full byte
            // range.
            var bytes = new byte[] { 0, 1, 2, 255, 37, 32 };
            File.WriteAllBytes(file, bytes);
            using (var document = Opened(Printed("doc.pdf", "text")))
            {
                Assert.True(document.AddFileAttachment("data.bin", file, "Data", "application/octet-stream"));
                Assert.True(document.AddFileAttachmentEx("more.bin", file, "More", "application/octet-stream", "Source"));
                // An attachment whose source file does not exist is refused.
                Assert.False(document.AddFileAttachment("gone.bin", Path.Combine(folder, "gone.bin"), "", ""));
                Assert.True(document.Save(saved));
                // Deleting more.bin succeeds once. After that, both delete and extract fail on the
                // open document, but the file saved earlier still holds it.
                Assert.True(document.DeleteFileAttachment("more.bin"));
                Assert.False(document.DeleteFileAttachment("more.bin"));
                Assert.False(document.ExtractFileAttachment("more.bin", target));
                // Reopening the saved file brings both attachments back. A folder target keeps the
                // attachment's name, while a file path target renames it.
                Assert.True(document.Open(saved, null));
                Assert.True(document.ExtractFileAttachment("data.bin", target));
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(target, "data.bin")));
                Assert.True(document.ExtractFileAttachment("more.bin", Path.Combine(target, "renamed.bin")));
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(target, "renamed.bin")));
            }
        }

        [Fact]
        public void AutoPrintingIsSavedWithTheDocument()
        {
            string saved = Path.Combine(folder, "auto.pdf");
            using (var document = Opened(Printed("doc.pdf", "text")))
            {
                // Auto-printing starts off, is set, and survives a save and reopen.
                Assert.False(document.GetAutoPrinting());
                Assert.True(document.SetAutoPrinting(true));
                Assert.True(document.Save(saved));
                Assert.True(document.Open(saved, null));
                Assert.True(document.GetAutoPrinting());
            }
        }

        [Fact]
        public void SplitWritesEachPageAndSplitXYNamesItByMarkedContent()
        {
            using (var document = Opened(Printed("doc.pdf", "p1", "p2")))
            {
                // The path acts as a prefix followed by the page number, so part2.pdf holds page 2
                // alone.
                Assert.True(document.Split(Path.Combine(folder, "part")));
                using (var part = Opened(Path.Combine(folder, "part2.pdf")))
                {
                    Assert.Equal(1, part.GetPageCount());
                    Assert.Equal(1, FoundOn(part, "p2"));
                }
                Assert.True(document.SetMarkedContent(2, 0, 0, 100, 100, "Invoice-7"));
                // Page 2 has Invoice-7 marked over the point 50,50, so that page is written as
                // by-Invoice-7.pdf. Page 1 has no marked content and is named by its number,
                // by-1.pdf.
                Assert.True(document.SplitXY(Path.Combine(folder, "by-"), 50, 50));
                Assert.True(File.Exists(Path.Combine(folder, "by-1.pdf")));
                Assert.True(File.Exists(Path.Combine(folder, "by-Invoice-7.pdf")));
            }
        }

        [Fact]
        public void PrintPrintsPagesOnAPrinterOrTheDefaultOne()
        {
            string output = Path.Combine(folder, "printed.pdf");
            using (var printer = new CDIntfControl())
            using (var document = Opened(Printed("doc.pdf", "p1", "p2", "p3")))
            {
                // OtherPrinter's driver is set to write printed.pdf into folder, so what Print
                // sends can be opened and counted.
                Assert.True(printer.DriverInit(StandIn.OtherPrinter));
                printer.SetDefaultConfig();
                printer.DefaultDirectory = folder;
                printer.DefaultFileName = "printed.pdf";
                printer.FileNameOptions = acFileNameOptions.acUseFileName;
                // The arguments 2, 3 and 2 produce the four pages asserted next.
                Assert.True(document.Print(StandIn.OtherPrinter, 2, 3, 2));
                using (var printed = Opened(output))
                    Assert.Equal(4, printed.GetPageCount());

                File.Delete(output);
                // With a null printer name, Print goes to the default printer. After
                // SetDefaultPrinter that writes printed.pdf; after RestoreDefaultPrinter, no file
                // appears.
                Assert.True(printer.SetDefaultPrinter());
                Assert.True(document.Print(null, 1, 1, 1));
                Assert.True(File.Exists(output));
                Assert.True(printer.RestoreDefaultPrinter());
                File.Delete(output);
                Assert.True(document.Print(null, 1, 1, 1));
                Assert.False(File.Exists(output));
            }
        }

        [Fact]
        public void DocumentInfoWarningLevelAndSearch()
        {
            using (var document = Opened(Printed("doc.pdf", "first page", "second\n  needle here")))
            {
                Assert.Equal(0, document.GetWarningLevel());
                document.Subject = "Subject";
                document.Creator = "Creator";
                document.Keywords = "Keywords";
                document.Author = "Author";
                Assert.Equal(new[] { "Subject", "Creator", "Author", "Keywords" },
                    new[] { document.Subject, document.Creator, document.Author, document.Keywords });
                int page = 0;
                double x = 0, y = 0;
                Assert.True(document.SearchText(1, "needle", ref page, ref x, ref y));
                // The expected coordinates work out to x 84 and y 84 for the match on page 2.
                Assert.Equal(new[] { 2.0, 72 + 2 * 6, 72 + 12 }, new[] { page, x, y });
                Assert.False(document.SearchText(1, "haystack", ref page, ref x, ref y));
            }
        }

        [Fact]
        public void SetLicenseKeyIsAlwaysRefused()
        {
            // SetLicenseKey returns false for the key given here.
            using (var document = new PDFDocumentControl())
                Assert.False(document.SetLicenseKey("Company", "Code"));
        }
    }
}
