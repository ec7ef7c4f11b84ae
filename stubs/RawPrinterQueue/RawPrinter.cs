// Stand-in for the Windows print spooler (winspool.drv), which is not here. The HPGL and GPGL plotters
// send their commands as one RAW print job to the queue of a printer by its name (OpenPrinter,
// StartDocPrinter with the data type "RAW" and the job's document name, WritePrinter, EndDocPrinter).
// Here each job's bytes go to a file of their own in the folder that the environment variable
// RAW_PRINTER_QUEUE names (default: "raw-printer-queue" in the current folder), named
// "<printer> - <document>.prn", with " (2)", " (3)", ... added when that name is taken.
using System;
using System.IO;
using System.Linq;

namespace RawPrinterQueue
{
    public static class RawPrinter
    {
        public const string FolderVariable = "RAW_PRINTER_QUEUE";

        /// <summary>Queues <paramref name="data"/> as one RAW job named <paramref name="documentName"/> on the printer's queue.</summary>
        public static void SendJob(string printerName, string documentName, byte[] data)
        {
            if (string.IsNullOrEmpty(printerName))
                throw new ArgumentException("No printer is named.", nameof(printerName));

            string folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder))
                folder = "raw-printer-queue";
            Directory.CreateDirectory(folder);
            string name = FileName(printerName) + " - " + FileName(documentName);
            for (int n = 1; ; n++)
            {
                string path = Path.Combine(folder, name + (n == 1 ? "" : " (" + n + ")") + ".prn");
                try
                {
                    using (FileStream job = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
                        job.Write(data, 0, data.Length);
                    return;
                }
                catch (IOException) when (File.Exists(path))
                {
                }
            }
        }

        private static string FileName(string s)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':' }).ToArray();
            return new string((s ?? "").Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
