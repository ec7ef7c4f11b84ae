using PartsDesignControl.DrawingPath.Iterator;
using PartsDesignControl.DrawingPath.Transitions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl.Operation.DrawingPathOperations
{
    /// <summary>
    /// Converts drawing paths back to entities: one vertex per path vertex, a curve segment for each cubic
    /// bezier transition and a line for the others, the transition type kept as the segment's marking.
    /// A closed path gives a closed entity; the entity takes its attributes from the path's parent entity.
    /// Execute(ArrayList paths, ArrayList entities[, bool joinPieces]) adds the entity of each path to
    /// <c>entities</c>. With joinPieces the paths are the open pieces of outlines in the order a boolean walk
    /// hands them over without the cutter's edges (Carve Drawing): a piece that ends where the piece before it
    /// starts is joined in front of it (the walk began inside that outline), and each outline is closed by a
    /// line, along the cut.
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

            ArrayList paths = (ArrayList)args[0];
            ArrayList results = (ArrayList)args[1];
            // The third argument is read only as a bool. Any other type there makes the cast
            // throw.
            bool joinPieces = args.Length > 2 && (bool)args[2];
            for (int i = 0; i < paths.Count; i++)
            {
                List<DrawingPathObject> pieces = new List<DrawingPathObject> { (DrawingPathObject)paths[i] };
                // Only the next path is checked, and ++i consumes it so it is not converted again
                // on its own. Example: pieces A, B where B ends at A's start give one entity built
                // from B then A.
                if (joinPieces && i + 1 < paths.Count && Meets(End((DrawingPathObject)paths[i + 1]), pieces[0].Location))
                    pieces.Insert(0, (DrawingPathObject)paths[++i]);
                Entity e = ConvertToEntity(pieces, joinPieces);
                if (e != null)
                    results.Add(e);
            }
            return OperationType.OneTimeOperation;
        }

        private Entity ConvertToEntity(List<DrawingPathObject> pieces, bool closeOpenPaths)
        {
            // The first transition of the first piece supplies the start vertex. Later pieces
            // continue from the last vertex added, so their own start points are not added again.
            Entity e = new Entity(GetSettings());
            DrawingPath.Vertex start = null;
            foreach (DrawingPathObject path in pieces)
            {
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
                    // Each transition runs from the last vertex added. That vertex's egress and
                    // the next vertex's ingress carry the type and the two control points.
                    Vertex from = e.myVerticies[e.VertexCount - 1];
                    from.EgressType = type;
                    if (curve != null)
                        from.EgressControlPoint.Position = curve.ControlPoint1;

                    // A transition ending on the start vertex (same object, not just same
                    // location) reuses entity vertex 0 instead of adding a duplicate.
                    Vertex to = ReferenceEquals(t.To, start) ? e.myVerticies[0] : e.AddVertexAndPreserve(new Vertex(e, t.To.Location));
                    to.IngressType = type;
                    if (curve != null)
                        to.IngressControlPoint.Position = curve.ControlPoint2;
                }
            }

            // Pieces with no transitions yield no entity, and Execute skips the null.
            if (start == null)
                return null;
            // Only the last piece decides whether the result is open. The line closing it is added
            // only when joining and only with at least three vertices.
            if (!pieces[pieces.Count - 1].isClosed() && closeOpenPaths && e.VertexCount > 2)
                e.Loop();

            e.SetEntityPosition();
            e.ResetArtworkPositions();
            // The parent of the first piece, if there is one, supplies the entity's settings.
            pieces[0].Parent?.CopySettingsToOtherEntity(e);
            return e;
        }

        /// <summary>Where an open path ends.</summary>
        private static PointF End(DrawingPathObject path)
        {
            // A path with no transitions ends where it starts.
            PointF end = path.Location;
            ForwardTransitionIterator iterator = path.GetForwardTransitionIterator();
            while (iterator.HasMore())
            {
                iterator.MoveNext();
                end = ((Transition)iterator.Data()).To.Location;
            }
            return end;
        }

        private static bool Meets(PointF a, PointF b)
        {
            // Points meet within 1e-4 on each axis. Points 0.00005 apart meet; points 0.0002 apart
            // do not.
            return Math.Abs(a.X - b.X) < 1e-4f && Math.Abs(a.Y - b.Y) < 1e-4f;
        }

        /// <summary>
        /// This maps back from GetTransitionType in OperationConvertToDrawingPath. Wrappable keeps
        /// no direction, so inward or outward comes from the current wrap setting. Marks with no
        /// line form come back as a plain Line.
        /// </summary>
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
