/*
 * Walks the outgoing transitions of a path from a start vertex, moving through each transition's
 * To vertex. A null current transition means the walk hasn't begun. The walk stops at a vertex
 * with no outgoing transition, or when a closed path comes back to the start vertex.
 */
using System;
using PartsDesignControl.DrawingPath.Transitions;

namespace PartsDesignControl.DrawingPath.Iterator;

public class ForwardTransitionIterator:DrawingPathIterator
{
	 private Transition mCur;
    private Transition mStart;
    private Vertex mStartVertex;

    public ForwardTransitionIterator(Vertex v)
    {
        this.mStartVertex = v;
        this.mStart = this.mStartVertex.Outgoing;
        this.mCur = null;
    }

    public override bool HasMore()
    {
        if (this.mCur == null)
        {
            if (this.mStartVertex.Outgoing != null)
            {
                return true;
            }
            return false;
        }
        if (this.mCur.To.Outgoing != null && !this.mCur.To.Equals(this.mStartVertex))
        {
            return true;
        }
        return false;
    }

    public override void MoveNext()
    {
        if (this.mCur == null)
        {
            this.mCur = this.mStartVertex.Outgoing;
        }
        else
        {
            this.mCur = this.mCur.To.Outgoing;
        }
    }

    public override object Data()
    {
        // If Data is called before any MoveNext, it steps onto the first transition itself.
        if (this.mCur == null && this.HasMore())
        {
            this.MoveNext();
        }
        return this.mCur;
    }
}
