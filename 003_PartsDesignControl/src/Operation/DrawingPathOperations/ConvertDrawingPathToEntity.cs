using PartsDesignControl.DrawingPath.Iterator;
using PartsDesignControl.DrawingPath.Transitions;
using System.Collections;

namespace PartsDesignControl.Operation.DrawingPathOperations
{
    /// <summary>
    /// Converts drawing paths back to entities: one vertex per path vertex, a curve segment for each cubic
    /// bezier transition and a line for the others, the transition type kept as the segment's marking.
    /// A closed path gives a closed entity; the entity takes its attributes from the path's parent entity.
    /// Execute(ArrayList paths, ArrayList entities[, bool closeOpenPaths]) adds the entity of each path to
    /// <c>entities</c>; with closeOpenPaths an open path is closed by a line.
    /// </summary>
    public class ConvertDrawingPathToEntity : Operation
    {
        public ConvertDrawingPathToEntity()
        {
        }

        public override string GetName()
        {
            return "Convert Drawing Path To Entity";
        }

        public override Operation NewInstance()
        {
            return new ConvertDrawingPathToEntity();
        }

        public override OperationType Execute(params object[] args)
        {
            if (args.Length < 2)
                throw new InvalidOperationParametersException();

            ArrayList results = (ArrayList)args[1];
            bool closeOpenPaths = args.Length > 2 && (bool)args[2];
            foreach (DrawingPathObject path in (ArrayList)args[0])
            {
                Entity e = ConvertToEntity(path, closeOpenPaths);
                if (e != null)
                    results.Add(e);
            }
            return OperationType.OneTimeOperation;
        }

        private Entity ConvertToEntity(DrawingPathObject path, bool closeOpenPaths)
        {
            Entity e = new Entity(GetSettings());
            DrawingPath.Vertex start = null;
            ForwardTransitionIterator iterator = path.GetForwardTransitionIterator();
            while (iterator.HasMore())
            {
                iterator.MoveNext();
                Transition t = (Transition)iterator.Data();
                if (start == null)
                {
                    start = t.From;
                    e.AddVertexAndPreserve(new Vertex(e, start.Location));
                }

                CubicBezierTransition curve = t as CubicBezierTransition;
                VertexType type = GetVertexType(t.TransitionType, curve != null);
                Vertex from = e.myVerticies[e.VertexCount - 1];
                from.EgressType = type;
                if (curve != null)
                    from.EgressControlPoint.Position = curve.ControlPoint1;

                Vertex to = ReferenceEquals(t.To, start) ? e.myVerticies[0] : e.AddVertexAndPreserve(new Vertex(e, t.To.Location));
                to.IngressType = type;
                if (curve != null)
                    to.IngressControlPoint.Position = curve.ControlPoint2;
            }

            if (start == null)
                return null;
            if (!path.isClosed() && closeOpenPaths && e.VertexCount > 2)
                e.Loop();

            e.SetEntityPosition();
            e.ResetArtworkPositions();
            path.Parent?.CopySettingsToOtherEntity(e);
            return e;
        }

        private VertexType GetVertexType(Transition.TransitionTypeEnum t, bool curve)
        {
            switch (t)
            {
                case Transition.TransitionTypeEnum.Wrappable:
                    bool inward = GetSettings().GetWrapDirection() == VertexType.CurveWrapInward;
                    if (curve)
                        return inward ? VertexType.CurveWrapInward : VertexType.CurveWrapOutward;
                    return inward ? VertexType.LineInward : VertexType.LineOutward;
                case Transition.TransitionTypeEnum.TrailingEdgeMark:
                    return curve ? VertexType.CurveHood : VertexType.Line;
                case Transition.TransitionTypeEnum.PreWrapped:
                    return curve ? VertexType.PreWrappedCurvedEdge : VertexType.Line;
                case Transition.TransitionTypeEnum.ButtSeam:
                    return curve ? VertexType.ButtSeam : VertexType.Line;
                default:
                    return curve ? VertexType.Curve : VertexType.Line;
            }
        }
    }
}
