/*
 * Contract for file importers: each Open overload adds one option in turn, a cancellation token,
 * then selectAll, importText and flipHorizontal. Two overloads read from an open StreamReader
 * instead of a file name.
 */
using System.IO;
using System.Threading;

namespace PartsDesignControl.IO
{
    public interface FileImporter
    {
        /// <summary>
        /// The shortest overload offers no way to pass a cancellation token.
        /// </summary>
        void Open(string filename, Drawing d, DrawingSettings settings);
        void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct);
        void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll);
        void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText);
        void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal);
        void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct);
        void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal);
    }
}
