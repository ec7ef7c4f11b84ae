/*
 * Walks the vertices of a path backward from a start vertex by following each Incoming transition
 * to its From vertex. Data returns the current vertex, beginning with the start vertex itself.
 */
using System;

namespace PartsDesignControl.DrawingPath.Iterator;

public class ReversePathIterator:DrawingPathIterator
{
	 private Vertex mCurVertex;
    private Vertex mStartVertex;

    public ReversePathIterator(Vertex v)
    {
        this.mStartVertex = v;
        this.mCurVertex = v;
    }

    public override bool HasMore()
    {
        if (this.mCurVertex != null && !this.mCurVertex.Equals(this.mStartVertex) && this.mCurVertex.Incoming != null)
        {
            return true;
        }
        return false;
    }

    public override void MoveNext()
    {
        // At a vertex with no incoming transition, the cursor stays where it is.
        if (this.mCurVertex.Incoming != null)
        {
            this.mCurVertex = this.mCurVertex.Incoming.From;
        }
    }

    public override object Data()
    {
        return this.mCurVertex;
    }
}
