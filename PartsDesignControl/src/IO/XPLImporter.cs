using System.IO;
using System.Threading;
using PartsDesignControl.Operation.IO;

namespace PartsDesignControl.IO
{
    /// <summary>
    /// Imports a drawing saved in the program's own XPL format, read by the XPL parser as "Read XPL" reads it.
    /// XPL holds the drawing in its own units and orientation and holds no text, so the text and flip
    /// options take no part.
    /// </summary>
    public class XPLImporter : FileImporter
    {
        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings)
        {
            // The shorter overloads all come here with selectAll true and importText and
            // flipHorizontal false.
            Open(filename, d, settings, CancellationToken.None, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            Open(filename, d, settings, ct, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll)
        {
            Open(filename, d, settings, ct, selectAll, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText)
        {
            Open(filename, d, settings, ct, selectAll, importText, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            // FileShare.Read lets other readers open the file meanwhile; disposing the
            // StreamReader also closes the FileStream.
            using (StreamReader f = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                Open(f, d, settings, ct, selectAll, importText, flipHorizontal);
            }
        }

        /// <inheritdoc/>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            Open(f, d, settings, ct, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            // Cancellation is checked only once, before reading; the read itself is not
            // interrupted.
            ct.ThrowIfCancellationRequested();

            OperationReadXPL reader = new OperationReadXPL();
            // The operation is set up with an empty drag, so it reads into d without user input.
            reader.Initialize(new MouseDragInfo(), settings, d);
            // Scale 1.0 keeps the file's own units. A result other than OneTimeOperation counts as
            // a failed read, which is reported to the user and not thrown.
            if (reader.ReadDrawing(new BinaryReader(f.BaseStream), 1.0f, selectAll, false) != Operation.Operation.OperationType.OneTimeOperation)
            {
                settings.NotifyUser(reader.GetErrorText(), true);
            }
        }
    }
}
