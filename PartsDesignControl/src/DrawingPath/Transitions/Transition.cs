/*
 * Abstract edge of a drawing path that links a From vertex to a To vertex and carries a type tag,
 * which starts as None. Subclasses supply drawing, a bounding rectangle and reversal. Each Vertex
 * holds Incoming and Outgoing transitions, and the path iterators walk these links together with
 * From and To.
 */
using System.Drawing;

namespace PartsDesignControl.DrawingPath.Transitions;

public abstract class Transition
{
	  public enum TransitionTypeEnum
    {
        None,
        Wrappable,
        TrailingEdgeMark,
        PreWrapped,
        ButtSeam
    }

    private TransitionTypeEnum mTransType;
    protected Vertex mFrom;
    protected Vertex mTo;

    public abstract void Draw(Graphics g, float lineWidth);

    public abstract RectangleF GetBoundingRect();

    public abstract void Reverse();

    /// <summary>
    /// Only stores the endpoints; setting the vertices' Incoming and Outgoing links is left to the
    /// caller.
    /// </summary>
    public Transition(Vertex from, Vertex to)
    {
        this.TransitionType = TransitionTypeEnum.None;
        this.mFrom = from;
        this.mTo = to;
    }

    public Vertex To
    {
        get
        {
            return this.mTo;
        }
        set
        {
            this.mTo = value;
        }
    }

    public TransitionTypeEnum TransitionType
    {
        get
        {
            return this.mTransType;
        }
        set
        {
            this.mTransType = value;
        }
    }

    public Vertex From
    {
        get
        {
            return this.mFrom;
        }
        set
        {
            this.mFrom = value;
        }
    }
}
