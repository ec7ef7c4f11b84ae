using PartsDesignControl.DrawingPath.Transitions;
using System.Collections;

namespace PartsDesignControl.Operation.DrawingPathOperations
{
    /// <summary>
    /// Converts entities to drawing paths: one transition per segment (a cubic bezier for a curve, else a
    /// line), the segment's marking kept as the transition type; the path of a closed entity is closed.
    /// Execute(ArrayList entities, ArrayList paths) adds the path of each entity to <c>paths</c>.
    /// </summary>
    public class OperationConvertToDrawingPath : Operation
    {
        public OperationConvertToDrawingPath()
        {
        }

        public override string GetName()
        {
            return "Convert To Drawing Path";
        }

        public override Operation NewInstance()
        {
            return new OperationConvertToDrawingPath();
        }

        public override OperationType Execute(params object[] args)
        {
            if (args.Length < 2)
                throw new InvalidOperationParametersException();

            ArrayList results = (ArrayList)args[1];
            // args[0] must hold only Entity items, or the foreach cast throws.
            foreach (Entity e in (ArrayList)args[0])
                results.Add(ConvertToPath(e));
            return OperationType.OneTimeOperation;
        }

        /// <summary>The path of <paramref name="e"/>, starting at its first vertex; its parent is the entity.</summary>
        public DrawingPathObject ConvertToPath(Entity e)
        {
            VertexList vertices = e.myVerticies;
            // An entity without vertices gives an empty path.
            DrawingPathObject path = vertices.Count > 0
                ? new DrawingPathObject(vertices[0].Position.X, vertices[0].Position.Y, DrawingPathObject.WindingOrderEnum.Counterclockwise)
                : new DrawingPathObject();
            path.Parent = e;

            // A single vertex gives no segments, even when the entity is closed. A closed entity
            // with n vertices gives n segments, the last one wrapping from vertex n-1 back to
            // vertex 0.
            bool closed = vertices.Count > 1 && e.IsClosed();
            int segments = closed ? vertices.Count : vertices.Count - 1;
            for (int i = 0; i < segments; i++)
            {
                Vertex from = vertices[i];
                Vertex to = vertices[(i + 1) % vertices.Count];
                DrawingPath.Vertex end = new DrawingPath.Vertex(to.Position.X, to.Position.Y);
                // Only the egress of the starting vertex decides curve or line. The control points
                // are its egress point and the next vertex's ingress point.
                Transition t = from.EgressType.IsCurve
                    ? new CubicBezierTransition(null, end, from.EgressControlPointPosition, to.IngressControlPointPosition)
                    : new LineTransition(null, end);
                t.TransitionType = GetTransitionType(from.EgressType);
                path.AppendTransition(t);
            }

            if (closed)
                path.ClosePath();
            return path;
        }

        /// <summary>
        /// All four wrap types collapse to Wrappable, so inward or outward is not kept in the path.
        /// </summary>
        private static Transition.TransitionTypeEnum GetTransitionType(VertexType t)
        {
            if (t == VertexType.CurveWrapOutward || t == VertexType.CurveWrapInward || t == VertexType.LineOutward || t == VertexType.LineInward)
                return Transition.TransitionTypeEnum.Wrappable;
            if (t == VertexType.CurveHood)
                return Transition.TransitionTypeEnum.TrailingEdgeMark;
            if (t == VertexType.PreWrappedCurvedEdge)
                return Transition.TransitionTypeEnum.PreWrapped;
            if (t == VertexType.ButtSeam)
                return Transition.TransitionTypeEnum.ButtSeam;
            return Transition.TransitionTypeEnum.None;
        }
    }
}
