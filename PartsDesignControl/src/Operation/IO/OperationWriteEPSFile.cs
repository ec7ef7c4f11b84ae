/*
 * Exports the outlines of the world's entities as an ASCII DXF entity section to the path in
 * args[0]. Coordinates are multiplied by an optional float scale in args[1], which defaults to
 * 1.0045. For each drawing item, every editable that is an entity with vertices becomes one
 * POLYLINE. Straight segments add VERTEX records for their start points, curved segments add a
 * cubic SPLINE record, and SEQEND ends the polyline. The user is notified after the file is
 * closed.
 */
using System.Globalization;

namespace PartsDesignControl.Operation.IO
{
    public class OperationWriteEPSFile : Operation
    {
        public OperationWriteEPSFile() : base()
        {
        }

        public override Operation NewInstance()
        {
            return new OperationWriteEPSFile();
        }

        public override string GetName()
        {
            return "Write To EPS";
        }

        public override OperationType Execute(params object[] args)
        {
            // args[0] is the output path; args[1], when present, must be a boxed float, because
            // the unboxing cast throws for a boxed double or int.
            string file = (string)args[0];
            // Example: with the default factor, X = 10 is written as 10.045.
            float factor = 1.0045f;
            if (args.Length > 1)
            {
                factor = (float)args[1];
            }

            using (StreamWriter writer = new StreamWriter(file))
            {
                // DXF puts a group-code line before each value: 0 starts a record, 2 names the
                // section, 8 gives the layer (here "0"), and 10 and 20 are X and Y.
                writer.WriteLine("  0");
                writer.WriteLine("SECTION");
                writer.WriteLine("  2");
                writer.WriteLine("ENTITIES");

                foreach (DrawingItem d in GetWorld())
                {
                    // Entities come from each item's editables rather than from the item itself,
                    // so an item contributes whatever entities GetEditables returns.
                    foreach (DrawingItem parent in d.GetEditables())
                    {
                        if (parent.IsEntity())
                        {
                            var entity = (Entity)parent;
                            // Entities without vertices produce no record at all.
                            if (entity.VertexCount > 0)
                            {
                                writer.WriteLine("  0");
                                writer.WriteLine("POLYLINE");
                                writer.WriteLine("  8");
                                writer.WriteLine("0");

                                Vertex lastVertex = null;
                                foreach (EntitySegment seg in entity.GetSegments())
                                {
                                    // The start vertex's egress type decides the segment kind: a
                                    // segment counts as curved when its start leaves along a
                                    // curve.
                                    if (seg.GetStartVertex().EgressType == VertexType.Curve)
                                    {
                                        writer.WriteLine("  0");
                                        writer.WriteLine("SPLINE");
                                        writer.WriteLine("  8");
                                        writer.WriteLine("0");
                                        // Group 71 is the spline degree (3) and 73 the
                                        // control-point count (4): the start vertex, its egress
                                        // control point, the end vertex's ingress control point,
                                        // then the end vertex.
                                        writer.WriteLine(" 71");
                                        writer.WriteLine("3");
                                        writer.WriteLine(" 73");
                                        writer.WriteLine("4");
                                        writer.WriteLine(" 10");
                                        writer.WriteLine(((seg.GetStartVertex().Position.X * factor)).ToString(CultureInfo.InvariantCulture));
                                        writer.WriteLine(" 20");
                                        writer.WriteLine(((seg.GetStartVertex().Position.Y * factor)).ToString(CultureInfo.InvariantCulture));
                                        writer.WriteLine(" 10");
                                        writer.WriteLine(((seg.GetStartVertex().EgressControlPoint.Position.X * factor)).ToString(CultureInfo.InvariantCulture));
                                        writer.WriteLine(" 20");
                                        writer.WriteLine(((seg.GetStartVertex().EgressControlPoint.Position.Y * factor)).ToString(CultureInfo.InvariantCulture));
                                        writer.WriteLine(" 10");
                                        writer.WriteLine(((seg.GetEndVertex().IngressControlPoint.Position.X * factor)).ToString(CultureInfo.InvariantCulture));
                                        writer.WriteLine(" 20");
                                        writer.WriteLine(((seg.GetEndVertex().IngressControlPoint.Position.Y * factor)).ToString(CultureInfo.InvariantCulture));
                                        writer.WriteLine(" 10");
                                        writer.WriteLine(((seg.GetEndVertex().Position.X * factor)).ToString(CultureInfo.InvariantCulture));
                                        writer.WriteLine(" 20");
                                        writer.WriteLine(((seg.GetEndVertex().Position.Y * factor)).ToString(CultureInfo.InvariantCulture));
                                    }
                                    else
                                    {
                                        // A straight segment writes only its start point; its end
                                        // point arrives as the next segment's start or from the
                                        // closing step below.
                                        writer.WriteLine("  0");
                                        writer.WriteLine("VERTEX");
                                        writer.WriteLine("  8");
                                        writer.WriteLine("0");
                                        writer.WriteLine(" 10");
                                        writer.WriteLine((factor * (seg.GetStartVertex().Position.X)).ToString(CultureInfo.InvariantCulture));
                                        writer.WriteLine(" 20");
                                        writer.WriteLine((factor * (seg.GetStartVertex().Position.Y)).ToString(CultureInfo.InvariantCulture));
                                    }

                                    // Remembers the end of the final segment for the closing step.
                                    lastVertex = seg.GetEndVertex();
                                }

                                // A closed outline's last segment, line or curve, already came back to its first vertex.
                                if (entity.VertexCount > 1 && lastVertex.EgressType != VertexType.Curve)
                                {
                                    // Writes the end point of the final segment, which no VERTEX
                                    // record has covered yet; this step needs at least two
                                    // vertices.
                                    writer.WriteLine("  0");
                                    writer.WriteLine("VERTEX");
                                    writer.WriteLine("  8");
                                    writer.WriteLine("0");
                                    writer.WriteLine(" 10");
                                    writer.WriteLine((factor * lastVertex.Position.X).ToString(CultureInfo.InvariantCulture));
                                    writer.WriteLine(" 20");
                                    writer.WriteLine((factor * lastVertex.Position.Y).ToString(CultureInfo.InvariantCulture));
                                }

                                writer.WriteLine("  0");
                                writer.WriteLine("SEQEND");
                            }
                        }
                    }
                }

                // ENDSEC and EOF close the section and the file; they are written even when no
                // entity qualified, which leaves an empty ENTITIES section.
                writer.WriteLine("  0");
                writer.WriteLine("ENDSEC");
                writer.WriteLine("  0");
                writer.WriteLine("EOF");

                writer.Close();
            }

            // The message goes out only after the using block has closed the file.
            GetSettings().NotifyUser("DXF Exported to " + file, false);
            return OperationType.OneTimeOperation;
        }
    }
}
