using System.Collections;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RawPrinterQueue;

namespace PartsDesignControl.Plotter;

/// <summary>
/// A plotter that takes its commands as a RAW job on a Windows printer queue: the subclass writes the
/// command text of the items in its language, this sends the text to the queue of the printer by name,
/// as a job named <see cref="Plotter.JobDocumentName"/> (else <see cref="Plotter.BrandName"/>).
/// </summary>
public abstract class AbstractWindowsRAWPlotter : Plotter
{
    protected DrawingSettings mDrawingSettings;
    private bool mUsePenOnly;

    /// <summary>The commands that plot the entities of <paramref name="drawItems"/>, placed relative to <paramref name="br"/>.</summary>
    protected abstract string GetCommandString(IEnumerable drawItems, RectangleF br);

    /// <summary>The character(s) that end each command of the plotter's language.</summary>
    protected abstract string GetTerminatorCharacter();

    /// <summary>Draw with the pen instead of cutting, where the plotter has both.</summary>
    public virtual bool UsePenOnly
    {
        get
        {
            return mUsePenOnly;
        }
        set
        {
            mUsePenOnly = value;
        }
    }

    public override Task PlotAsync(string printerName, DrawingSettings s, IEnumerable e, RectangleF br, CancellationToken cancellationToken = default)
    {
        // The settings are kept for the subclass's GetCommandString, which runs on the next line.
        mDrawingSettings = s;
        // Encoding.ASCII turns every character outside 7-bit ASCII into '?' in the job.
        byte[] job = Encoding.ASCII.GetBytes(GetCommandString(e, br));
        string documentName = JobDocumentName ?? BrandName;
        // The command text is already built on the caller's thread. The token only stops a job
        // that has not started; once SendJob runs it goes on.
        return Task.Run(() => RawPrinter.SendJob(printerName, documentName, job), cancellationToken);
    }
}
