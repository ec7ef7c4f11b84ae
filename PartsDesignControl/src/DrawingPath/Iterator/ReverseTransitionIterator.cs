/*
 * Walks transitions backward from the start vertex's Incoming transition, stepping from each
 * transition to the Incoming transition of its From vertex. Data returns the current transition,
 * which is the start vertex's incoming one before any move.
 */
using System;
using PartsDesignControl.DrawingPath.Transitions;

namespace PartsDesignControl.DrawingPath.Iterator;

public class ReverseTransitionIterator:DrawingPathIterator
{
	  private Transition mCur;
    private Transition mStart;
    private Vertex mStartVertex;

    public ReverseTransitionIterator(Vertex v)
    {
        this.mStartVertex = v;
        this.mStart = this.mStartVertex.Incoming;
        this.mCur = this.mStart;
    }

    public override bool HasMore()
    {
        if (this.mCur != null && this.mCur.From != null && !this.mCur.Equals(this.mStart))
        {
            return true;
        }
        return false;
    }

    public override void MoveNext()
    {
        if (this.mCur.From != null)
        {
            this.mCur = this.mCur.From.Incoming;
        }
    }

    public override object Data()
    {
        return this.mCur;
    }
}
