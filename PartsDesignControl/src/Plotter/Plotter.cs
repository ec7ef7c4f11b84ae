/*
 * Abstract base for plotters: derived types implement PlotAsync, while this class holds the cut,
 * feed and origin settings for a job, and the synchronous Plot always throws.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace PartsDesignControl.Plotter;

public abstract class Plotter
{
    /// <summary>
    /// Backing field for NoCut, protected so derived plotters can read it directly.
    /// </summary>
    protected bool mNoCut;

    protected Plotter()
    {

    }

    /// <summary>
    /// Sends the given items to the plotter asynchronously.
    /// </summary>
    public abstract Task PlotAsync(string printerName,
                                   DrawingSettings s,
                                   System.Collections.IEnumerable e,
                                   System.Drawing.RectangleF br,
                                   CancellationToken cancellationToken = default);

    /// <summary>
    /// Always throws NotSupportedException naming the runtime type, so callers must use PlotAsync
    /// unless a subclass overrides this.
    /// </summary>
    public virtual void Plot(string PrinterName,
                             DrawingSettings s,
                             System.Collections.IEnumerable e,
                             System.Drawing.RectangleF boundingRectangle)
    {
        // The synchronous path is no longer supported; callers use PlotAsync.
        throw new System.NotSupportedException(
            GetType().Name + ".Plot is obsolete. Call PlotAsync instead (DD-389: sync-over-async bridges removed).");
    }

    public bool NoCut
    {
        get
        {
            return mNoCut;  
        }
        set
        {
            mNoCut = value;
        }
    }

    /// <summary>
    /// These three job flags can be set only from inside this assembly; other code can only read
    /// them.
    /// </summary>
    public bool AdvanceAfterPlot
    {
        get;
        internal set;
    }

    public bool SetOrigin
    {
        get;
        internal set;
    }

    public bool ContinueFromLastCutPosition
    {
        get;
        internal set;
    }

    public float PostFeedAmount
    { 
        get;
        set; 
    } = 2.0f;

    public string JobDocumentName
    {
        get;
        set;
    }

    /// <summary>
    /// Static, so one value is shared by all plotters.
    /// </summary>
    public static string BrandName
    {
        get;
        set;
    } = "DAP";
}
