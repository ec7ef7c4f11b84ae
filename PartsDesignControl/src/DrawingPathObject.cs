using PartsDesignControl.DrawingPath;
using PartsDesignControl.DrawingPath.Iterator;
using PartsDesignControl.DrawingPath.Transitions;
using PartsDesignControl.MathLib;
using System.Collections;

namespace PartsDesignControl
{

    /// <summary>
    /// DrawingPathObject - a path made up of transition elements that defines the location and direction of the cut files.
    /// </summary>
    public class DrawingPathObject
    {
        public enum WindingOrderEnum
        {
            /// <summary>
            /// Clockwise = 0
            /// </summary>
            Clockwise,

            /// <summary>
            /// Counterclockwise = 1
            /// </summary>
            Counterclockwise
        };

        /// <summary>
        /// mParent - container that holds the DrawingPathObject
        /// </summary>
        private Entity mParent;

        /// <summary>
        /// mWindingOrder - winding order of the DrawingPath, either clockwise or counterclockwise
        /// </summary>
        private WindingOrderEnum mWindingOrder;

        /// <summary>
        /// mStartVertex - beginning of the path containing links to the next data point (vertex or transition)
        /// </summary>
        private DrawingPath.Vertex mStartVertex;

        private object? mTag = null;


        /// <summary>
        /// mTransitionCount - total number of transitions in this path, large counts mean that we have complex parts/sketches and might see performance problems
        /// </summary>
        private int mTransitionCount;

        /// <summary>
        /// DrawingPathObject - constructor
        /// </summary>
        public DrawingPathObject()
        {
            mStartVertex = new DrawingPath.Vertex();
            // Resort only reverses paths left at this counterclockwise default.
            mWindingOrder = WindingOrderEnum.Counterclockwise;
            mTransitionCount = 0;
        }

        public object? Tag
        {
            get => mTag;
            set => mTag = value;
        }

        /// <summary>
        /// DrawingPathObject - constructor, sets the location of the mStartVertex and winding order
        /// </summary>
        /// <param name="x">X location</param>
        /// <param name="y">Y location</param>
        /// <param name="winding">winding order, clockwise/counterclockwise</param>
        public DrawingPathObject(float x, float y, WindingOrderEnum winding)
            : this()
        {
            mStartVertex.X = x;
            mStartVertex.Y = y;
            mWindingOrder = winding;
        }    


        /// <summary>
        /// WindingOrder, returns the winding order of this DrawingPathObject
        /// </summary>
        public WindingOrderEnum WindingOrder => mWindingOrder;


        /// <summary>
        /// Location, get/sets the location of the start vertex
        /// </summary>
        public PointF Location
        {
            get => mStartVertex.Location;
            set => mStartVertex.Location = value;
        }


        /// <summary>
        /// Draw, draws the DrawingPathObject
        /// </summary>
        /// <param name="g">graphics object to draw on/to</param>
        /// <param name="lineWidth">width of lines in the DrawingPath</param>
        public void Draw(Graphics g, float lineWidth)
        {
            // move down the transition chain and draw everything, be sure to only draw forward going transitions
            var iterator = new ForwardTransitionIterator(mStartVertex);
            while (iterator.HasMore())
            {
                iterator.MoveNext();
                ((Transition)iterator.Data()).Draw(g, lineWidth);
            }
        }


        /// <summary>
        /// GetForwardVertexIterator, get back VertexIterator for this DrawingPathObject
        /// </summary>
        /// <returns>VertexIterator object</returns>
        public ForwardVertexIterator GetForwardVertexIterator()
        {
            return new ForwardVertexIterator(mStartVertex);
        }

        /// <summary>
        /// GetForwardTransitionIterator, get back TransitionIterator for this DrawingPathObject
        /// </summary>
        /// <returns>TransitionIterator object</returns>
        public ForwardTransitionIterator GetForwardTransitionIterator()
        {
            return new ForwardTransitionIterator(mStartVertex);
        }

        /// <summary>
        /// isClosed, returns whether or not this path is closed...
        /// </summary>
        public bool isClosed()
        {
			// A path is closed once ClosePath links the last transition back into the start
			// vertex. Before that, the start vertex has no incoming transition.
			return mStartVertex.Incoming != null;
		}

        /// <summary>
        /// NumTransitions, returns the number of transitions in this DrawingPathObject
        /// </summary>
        /// <returns>number of transitions</returns>
        public int NumTransitions()
        {
            return mTransitionCount;
        }

        /// <summary>
        /// Parent, get/sets the container that holds this DrawingPathObject
        /// </summary>
        public Entity Parent
        {
            get => mParent;
            set => mParent = value;
        }

        /// <summary>
        /// AddStartPivot - add an entry in the path for the start pivot (orientation of the knife)
        /// </summary>
        /// <param name="t">Transition</param>
        public void AddStartPivot(Transition t)
        {
            // Only closed paths get a start pivot. The transition before t is cut short at a copy
            // of t.From, and a zero-length line from that copy to t.From is spliced in.
            if (isClosed())
            {
                // set the beginning position (zero length transition before) t to point out the direction
                var tp = t.From.Incoming;
                var grr = new DrawingPath.Vertex(tp.To.X, tp.To.Y);
                tp.To = grr;
                grr.Incoming = tp;
                var newtransition = new LineTransition(grr, t.From);
                grr.Outgoing = newtransition;
                t.From.Incoming = newtransition;
                ++mTransitionCount;
            }
        }


        /// <summary>
        /// AddEndPivot - add an entry in the path for the end pivot (direction for the knife at the end of cut)
        /// </summary>
        /// <param name="t">Transition</param>
        public void AddEndPivot(Transition t)
        {
            // Only closed paths get an end pivot. The transition after t now starts at a copy of
            // t.To, joined to t.To by a zero-length line.
            if (isClosed())
            {
                // set the ending position (zero length) of t to point out the direction
                var tp = t.To.Outgoing;
                var grr = new DrawingPath.Vertex(tp.From.X, tp.From.Y);
                tp.From = grr;
                grr.Outgoing = tp;
                var newtransition = new LineTransition(t.To, grr);
                t.To.Outgoing = newtransition;
                grr.Incoming = newtransition;
                ++mTransitionCount;
            }
        }
       

        /// <summary>
        /// AddVertex, add an entry to the path for the vertex defining the end of the transition
        /// </summary>
        /// <param name="v">Vertex</param>
        /// <param name="t">Transition</param>
        public bool AddVertex(DrawingPath.Vertex v, Transition t)
        {
            // Appending would break the loop back to the start vertex, so closed paths refuse new
            // vertices.
            if (isClosed())
            {
                return false;
            }

            v.Incoming = t;

            // if we don't have any transitions then this is the first
            // and this is easy sleazy...
            if (mStartVertex.Outgoing == null)
            {
                // beginning of the chain
                t.From = mStartVertex;
                t.To = v;

                // add me to the beginning of the chain, going out
                mStartVertex.Outgoing = t;

                ++mTransitionCount;
                return true;
            }

            // otherwise we need to find the end of the vertex chain and then
            // add the new transition at the end
            var iterator = GetForwardTransitionIterator();
            // Walks to the last transition, so every append costs time linear in the path length.
            while (iterator.HasMore())
            {
                iterator.MoveNext();
            }

            // last transition
            var last = (Transition)iterator.Data();
            last.To.Outgoing = t;
            t.From = last.To;
            t.From.Incoming = last;
            t.To = v;
            v.Incoming = t;

            ++mTransitionCount;
            return true;
        }


        /// <summary>
        /// AppendTransition, add an entry to the path
        /// </summary>
        /// <param name="t">Transition</param>
        public bool AppendTransition(Transition t)
        {
            // The caller must set t.To first, because it is used before any check. Only t.From is
            // filled in here.
            if (isClosed())
            {
                return false;
            }

            var iterator = GetForwardTransitionIterator();
            Transition? previous = mStartVertex.Outgoing;
            t.To.Incoming = t;

            // if we don't have any transitions then this is the first
            // and this is easy sleazy...
            if (mStartVertex.Outgoing == null)
            {
                // beginning of the chain
                t.From = mStartVertex;

                // add me to the beginning of the chain, going out
                mStartVertex.Outgoing = t;

                ++mTransitionCount;
                return true;
            }


            // otherwise we need to find the end of the vertex chain and then
            // add the new transition at the end
            while (iterator.HasMore())
            {
                iterator.MoveNext();
            }

            // last transition
            previous = (Transition)iterator.Data();
            // t is linked only when the last transition does not end back at the start vertex.
            if (previous != null && previous.To != mStartVertex)
            {
                previous.To.Outgoing = t;
                t.From = previous.To;
                t.From.Incoming = previous;
            }

            // bump our total count
            ++mTransitionCount;
            return true;
        }


        /// <summary>
        /// Close Path
        /// </summary>
        public void ClosePath()
        {
            // Closing twice would re-link the last transition, so a closed path is left alone.
            if (isClosed())
            {
                return;
            }

            // get to end of path
            var iterator = new ForwardTransitionIterator(mStartVertex);
            while (iterator.HasMore())
            {
                iterator.MoveNext();
            }

            // last transition is what we need to add the start vertex to
            ((Transition)iterator.Data()).To = mStartVertex;
            mStartVertex.Incoming = (Transition)iterator.Data();
        }


        /// <summary>
        /// BoundingRect, returns an empty rectangle
        /// </summary>
        /// <returns>RectangleF</returns>
        public RectangleF BoundingRect()
        {
            return new RectangleF(0f, 0f, 0f, 0f);
        }


        /// <summary>
        /// Resort, if the path is closed and counterclockwise, reverse it so that it runs clockwise
        /// </summary>
        public void Resort()
        {
            // Transitions are pushed in forward order so that popping yields them last to first.
            // The From locations form the polygon for the orientation test.
            var stack = new Stack();
            var outVertexLocations = new ArrayList();
            if (isClosed())
            {
                var iterator = GetForwardTransitionIterator();
                while (iterator.HasMore())
                {
                    iterator.MoveNext();
                    var t = (Transition)iterator.Data();
                    outVertexLocations.Add(t.From.Location);
                    stack.Push(t);
                }
                // More than two transitions are needed to enclose an area. The path is reversed
                // only when it is flagged counterclockwise and isCCW returns 1.
                if (stack.Count > 2 && mWindingOrder == WindingOrderEnum.Counterclockwise && ZALRERIOMathFunctions.isCCW(outVertexLocations) == 1f)
                {
                    // modify winding direction of path so that it will be clockwise for cutting
                    // remove vertices and transitions from the DrawingPath
                    mTransitionCount = 0;
                    mStartVertex.Incoming = null;
                    mStartVertex.Outgoing = null;
                    while (stack.Count > 0)
                    {
                        // reverse the transitions
                        var t = (Transition)stack.Pop();
                        // Fresh vertices carry no links from the old chain. AppendTransition then
                        // replaces From with the previous end vertex or mStartVertex.
                        var v = new DrawingPath.Vertex(t.To.X, t.To.Y);
                        var fv = new DrawingPath.Vertex(t.From.X, t.From.Y);
                        t.From = v;
                        t.To = fv;
                        t.Reverse();

                        // re-add the transitions
                        AppendTransition(t);
                    }
                    // Joins the last reversed transition back onto the start vertex.
                    ClosePath();
                }
            }
        }

    }
}
