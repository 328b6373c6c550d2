/*
 * Prints a text file to PDF and then reworks the result. A CDIntfControl is bound to a named
 * printer and given the output folder, file name and document info. BatchConvert then prints the
 * input while event handlers trace the job. Main pumps window messages until the EndDocPost
 * handler sets the shared done flag or five seconds pass. The PDF is reopened with
 * PDFDocumentControl, exported to HTML and saved as a retitled copy. The exit code is 0 on success
 * and 1 when driver setup, printing or opening fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CDIntf;

namespace CDIntfExample
{
    /// <summary>
    /// Prints the text file named on the command line on the PDF printer, writing each print event
    /// as it arrives, then opens the PDF it made, exports it to HTML and saves it under another title.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The full path matters because GetDirectoryName of a bare "letter.txt" would give an
            // empty folder. With it, both the printer and the later Open use a real directory.
            string input = Path.GetFullPath(args.Length > 0 ? args[0] : "letter.txt");
            string printerName = args.Length > 1 ? args[1] : "PDF Printer";
            string folder = Path.GetDirectoryName(input);
            string name = Path.GetFileNameWithoutExtension(input);
            // For C:\docs\letter.txt this gives C:\docs\letter.pdf. The printer is then pointed at
            // the same folder and file name, which is how the second block finds the file.
            string output = Path.Combine(folder, name + ".pdf");

            using (var printer = new CDIntfControl())
            {
                if (!printer.PDFDriverInit(printerName))
                {
                    Console.Error.WriteLine(printer.GetLastErrorMsg());
                    return 1;
                }
                printer.DefaultDirectory = folder;
                printer.DefaultFileName = name + ".pdf";
                // With acUseFileName the driver writes to DefaultDirectory and DefaultFileName,
                // which is the path already held in output.
                printer.FileNameOptions = acFileNameOptions.acNoPrompt | acFileNameOptions.acUseFileName;
                printer.Title = "Statement";
                printer.Author = "Accounts";

                // Only the EndDocPost handler sets this, and the wait loop reads it to learn that
                // the job has ended.
                bool done = false;
                printer.EnabledPre += () => Console.WriteLine("EnabledPre");
                printer.StartDocPre += () => Console.WriteLine("StartDocPre");
                printer.StartDocPost += (job, dc) => Console.WriteLine("StartDocPost job " + job);
                printer.StartPage += (job, dc) => Console.WriteLine("StartPage job " + job);
                printer.EndPage += (job, dc) => Console.WriteLine("EndPage job " + job);
                printer.EndDocPre += (job, dc) => Console.WriteLine("EndDocPre job " + job);
                printer.EndDocPost += (job, dc) => { Console.WriteLine("EndDocPost job " + job); done = true; };
                // All handlers are attached and capture is switched on before BatchConvert starts
                // the job.
                printer.CaptureEvents(true);

                // BatchConvert returns a count that the tests compare with the number of pages.
                // Zero or less is taken as failure and reported through GetLastErrorMsg.
                if (printer.BatchConvert(input) <= 0)
                {
                    Console.Error.WriteLine(printer.GetLastErrorMsg());
                    return 1;
                }
                var clock = Stopwatch.StartNew();
                // DoEvents lets queued messages, and so the handlers, run on this thread. The
                // five-second cap ends the wait even if EndDocPost never comes, in which case Open
                // below may fail.
                while (!done && clock.ElapsedMilliseconds < 5000)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }

            using (var document = new PDFDocumentControl())
            {
                // The password is null, so this step fails and returns 1 unless the file opens
                // without one.
                if (!document.Open(output, null))
                {
                    Console.Error.WriteLine("Cannot open " + output);
                    return 1;
                }
                Console.WriteLine("Pages: " + document.GetPageCount());
                Console.WriteLine("Title: " + document.Title);
                document.ExportToHTML(Path.Combine(folder, name + ".html"), acHtmlExportOptions.acHtmlExportOptionsSinglePage);
                document.Title = "Statement (copy)";
                document.Save(Path.Combine(folder, name + "-copy.pdf"));
                document.Close();
            }
            Console.WriteLine("Wrote " + name + ".pdf, " + name + ".html and " + name + "-copy.pdf in " + folder);
            return 0;
        }
    }
}
