/*
 * Imports a file into the world. The extension selects an importer, and its Open receives the
 * path, world, settings, cancellation token and up to three optional flags. For "ai" files, the
 * first bytes decide between the PDF and EPS importers. Unknown extensions notify the user and
 * nothing is opened; Execute returns OneTimeOperation in every case that does not throw.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using PartsDesignControl.Command;
using PartsDesignControl.IO;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Imports a file into the drawing
    /// </summary>
    public class OperationImport : Operation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public OperationImport()
        {
        }

        /// <summary>
        /// Return the name.
        /// </summary>
        /// <returns> name </returns>
        public override string GetName()
        {
            return "Import File";
        }

        /// <summary>
        /// Executes the operation
        /// </summary>
        /// <param name="args">Arguments described above</param>
        public override OperationType Execute(params object[] args)
        {
            // Arguments are positional: path, extension, CancellationToken, then optional booleans
            // for cut version, transient data and pre-processing. The extension must come without
            // a dot, since none of the cases below carry one.
            var url = (string)args[0];
            var extension = (string)args[1];
            var token = (CancellationToken)args[2];
            FileImporter i = null;
            // ToLower makes "PDF" and "pdf" select the same importer.
            switch (extension.ToLower())
            {
                case "dxf":
                    i = new DXFImporter();
                    break;
                case "ps":
                case "eps":
                    i = new EPSImporter();
                    break;
                case "ai":
                    // A file starting with %PDF goes to PDFImporter; any other content, or a file
                    // that cannot be read, goes to EPSImporter.
                    i = IsPdfFormat(url) ? new PDFImporter() as FileImporter : new EPSImporter() as FileImporter;
                    break;
                case "pdf":
                    i = new PDFImporter();
                    break;
                case "svg":
                    i = new SVGImporter();
                    break;
                case "xpl":
                    i = new XPLImporter();
                    break;
                case "jpg":
                case "jpeg":
                case "png":
                case "bmp":
                case "gif":
                case "tiff":
                case "tif":
                case "webp":
                    i = new ImageImporter();
                    break;
                default:
                    // i stays null, so the Open switch below is skipped.
                    GetSettings().NotifyUser("Invalid file type!", true);
                    break;
            }

            if (i != null)
            {
                var createCutVersion = true;
                var createTransientData = false;
                var preProcess = false;

                // The argument count decides how much is passed to Open. For example, 5 arguments
                // take cut version and transient data from args[3] and args[4] with pre-processing
                // false, while 7 or more open nothing and raise no error.
                switch (args.Length)
                {
                    case 3:
                        i.Open(url, GetWorld(), GetSettings(), token);
                        break;
                    case 4:
                        createCutVersion = (bool)args[3];
                        i.Open(url, GetWorld(), GetSettings(), token, createCutVersion, false, false);
                        break;
                    case 5:
                        createCutVersion = (bool)args[3];
                        createTransientData = (bool)args[4];
                        i.Open(url, GetWorld(), GetSettings(), token, createCutVersion, createTransientData, false);
                        break;
                    case 6:
                        createCutVersion = (bool)args[3];
                        createTransientData = (bool)args[4];
                        preProcess = (bool)args[5];
                        i.Open(url, GetWorld(), GetSettings(), token, createCutVersion, createTransientData, preProcess);
                        break;
                    default:
                        break;
                }
            }

            return OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Any exception while opening or reading, such as a missing or locked file, yields false.
        /// </summary>
        private static bool IsPdfFormat(string filename)
        {
            try
            {
                using (var fs = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    byte[] header = new byte[4];
                    // The count check covers short files: a 2-byte file reads fewer than 4 bytes
                    // and returns false.
                    return fs.Read(header, 0, 4) >= 4 && header[0] == '%' && header[1] == 'P' && header[2] == 'D' && header[3] == 'F';
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Return a new instance of this operation.
        /// </summary>
        /// <returns> new instance </returns>
        public override Operation NewInstance()
        {
            return new OperationImport();
        }
    }
}
