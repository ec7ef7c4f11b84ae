/*
 * Walks the vertices of a path forward from a start vertex by following each Outgoing transition
 * to its To vertex. Data returns the current vertex, beginning with the start vertex itself.
 */
using System;

namespace PartsDesignControl.DrawingPath.Iterator;

public class ForwardVertexIterator:DrawingPathIterator
{
	 private Vertex mCurVertex;
    private Vertex mStartVertex;

    public ForwardVertexIterator(Vertex v)
    {
        this.mStartVertex = v;
        this.mCurVertex = v;
    }

    public override bool HasMore()
    {
        // On a closed path, meeting the start vertex again ends the walk.
        if (this.mCurVertex != null && !this.mCurVertex.Equals(this.mStartVertex) && this.mCurVertex.Outgoing != null)
        {
            return true;
        }
        return false;
    }

    public override void MoveNext()
    {
        if (this.mCurVertex.Outgoing != null)
        {
            this.mCurVertex = this.mCurVertex.Outgoing.To;
        }
    }

    public override object Data()
    {
        return this.mCurVertex;
    }
}
