/*
 * Point on a drawing path that holds its location and links to the transition arriving at it and
 * the one leaving it. Following Outgoing.To or Incoming.From from vertex to vertex traces the path
 * that the iterators walk.
 */
using System.Drawing;
using PartsDesignControl.DrawingPath.Transitions;

namespace PartsDesignControl.DrawingPath;

public class Vertex:System.ICloneable
{
	 private PointF mLocation;
    private Transition mIncoming;
    private Transition mOutgoing;

    public Vertex()
    {
        this.mLocation = new PointF(0.0f, 0.0f);
    }

    public Vertex(float x, float y)
    {
        this.mLocation.X = x;
        this.mLocation.Y = y;
    }

    /// <summary>
    /// Moves the vertex to the given coordinates; it doesn't add them as an offset.
    /// </summary>
    public void Translate(float x, float y)
    {
        this.mLocation.X = x;
        this.mLocation.Y = y;
    }

    public void Translate(PointF newLocation)
    {
        this.mLocation.X = newLocation.X;
        this.mLocation.Y = newLocation.Y;
    }

    /// <summary>
    /// The copy shares the same Incoming and Outgoing transition objects. Their From and To are
    /// unchanged, so they don't point at the copy.
    /// </summary>
    public object Clone()
    {
        return new Vertex()
        {
            mIncoming = this.mIncoming,
            mOutgoing = this.mOutgoing,
            mLocation = this.mLocation
        };
    }

    public Transition Incoming
    {
        get
        {
            return this.mIncoming;
        }
        set
        {
            this.mIncoming = value;
        }
    }

    public Transition Outgoing
    {
        get
        {
            return this.mOutgoing;
        }
        set
        {
            this.mOutgoing = value;
        }
    }

    public float X
    {
        get
        {
            return this.mLocation.X;
        }
        set
        {
            this.mLocation.X = value;
        }
    }

    public float Y
    {
        get
        {
            return this.mLocation.Y;
        }
        set
        {
            this.mLocation.Y = value;
        }
    }

    public PointF Location
    {
        get
        {
            return this.mLocation;
        }
        set
        {
            this.mLocation = value;
        }
    }
}
