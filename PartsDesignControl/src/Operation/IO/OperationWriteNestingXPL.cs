/*
 * Serializes the world, or any enumerable of drawing items, into a binary XPL layout through a
 * BinaryWriter. The layout is a header of marker 776, the version and, above version 3, the world
 * size; then one record per item; then a terminating zero short. Groups, entities, ruler lines and
 * T-square ruler lines each have their own record shape, and other items are skipped. Writing
 * changes the drawing: group members take the group's UniqueId and unused control points get
 * random positions. Execute writes to a file, while WriteDrawing and WriteSelection can target any
 * open writer.
 */
using System.Diagnostics;
using System.Collections;

namespace PartsDesignControl.Operation.IO
{
    public class OperationWriteNestingXPL : Operation
    {
        /// <summary>
        /// Record markers: each END value is its START value plus 100.
        /// </summary>
        public const short GROUP_START = 3;
        public const short GROUP_END = 103;
        public const short DRAWINGITEM_START = 1;
        public const short DRAWINGITEM_END = 101;

        /// <summary>
        /// Ends the current list of Verticies.
        /// Note: Do NOT exit drawing items without these at the end. See VerticesSegment.Write() for details.
        /// </summary>
        public const short END_VERTICIES = 8;

        public OperationWriteNestingXPL() : base()
        {

        }

        public override String GetName()
        {
            return "Write Nesting XPL";
        }

        public override Operation NewInstance()
        {
            return new OperationWriteNestingXPL();
        }

        private void WriteVertex(Vertex v, BinaryWriter w)
        {

            // Control points on a side that is not a curve are overwritten with random coordinates
            // in [0, 10) before writing, so the in-memory vertex changes as well.
            Random r = new Random();
            if (!v.EgressType.IsCurve)
                v.EgressControlPoint.Position = new PointF((float)(r.NextDouble() * 10), (float)(r.NextDouble() * 10));
            if (!v.IngressType.IsCurve)
                v.IngressControlPoint.Position = new PointF((float)(r.NextDouble() * 10), (float)(r.NextDouble() * 10));

            // The field order is interleaved and fixed: tag 7, ingress type, ingress X, position
            // Y, egress Y, ingress Y, egress type, egress X, position X.
            w.Write((short)7);
            w.Write((short)v.IngressType.Value);
            w.Write(v.IngressControlPoint.Position.X);
            w.Write(v.Position.Y);
            w.Write(v.EgressControlPoint.Position.Y);
            w.Write(v.IngressControlPoint.Position.Y);
            w.Write((short)v.EgressType.Value);
            w.Write(v.EgressControlPoint.Position.X);
            w.Write(v.Position.X);
        }
        private void WriteEntity(Entity e, BinaryWriter w, int version)
        {
            // Entity record: marker 1, item type 1, AppVal1, then AppVal2 and AppVal3 only above
            // version 3, then the fixed fields.
            w.Write(DRAWINGITEM_START);
            w.Write((short)1);
            w.Write((int)e.AppVal1);
            if (version > 3)
            {
                w.Write((int)e.AppVal2);
                w.Write((int)e.AppVal3);
            }
            w.Write(e.Zorder);
            w.Write(e.DisplayInArtwork ? (byte)1 : (byte)0);
            w.Write(e.AppByte1);
            w.Write(e.AppByte2);
            w.Write(e.AppByte3);
            // A null UniqueId is written as 1.
            w.Write(e.UniqueId ?? 1);
            w.Write((short)e.CoverageId);
            // Positions and vectors are included from version 3 on; versions below 3 omit these
            // eight floats.
            if (version >= 3)
            {
                w.Write(e.EntityPosition.X);
                w.Write(e.EntityPosition.Y);
                w.Write(e.EntityVector.X);
                w.Write(e.EntityVector.Y);
                w.Write(e.ArtworkPosition.X);
                w.Write(e.ArtworkPosition.Y);
                w.Write(e.ArtworkVector.X);
                w.Write(e.ArtworkVector.Y);
            }
            Vertex lastVertex = null;
            // Each segment writes only its start vertex, and an open entity then adds the last
            // segment's end vertex. So an open entity with two segments writes three vertices, and
            // a looped entity with three segments writes three.
            foreach (EntitySegment s in e.GetSegments())
            {
                Vertex sv = s.GetStartVertex();
                lastVertex = s.GetEndVertex();
                WriteVertex(sv, w);
            }
            if (lastVertex != null && !e.IsEndLooped())
            {
                Vertex v = lastVertex;
                WriteVertex(v, w);
            }

            w.Write(END_VERTICIES);
            w.Write(DRAWINGITEM_END);
        }
        public void WriteDrawing(BinaryWriter w)
        {
            WriteDrawing(w,3);
        }

        public void WriteSelection(BinaryWriter w, IEnumerable selection)
        {
            WriteSelection(w, selection, 3);
        }

        public void WriteSelection(BinaryWriter w, IEnumerable selection, int version)
        {
            // Header: marker 776, then the version, both as shorts.
            w.Write((short)776);
            w.Write((short)version);
            if (version > 3)
            {
                // Versions 4 and up add the world size; at version 3 and below the header is only
                // two shorts.
                SizeF size = GetWorld().GetSize();
                w.Write(size.Width);
                w.Write(size.Height);
            }
            // WRITE THE EDITABLES
            foreach (DrawingItem drawing_item in selection)
            {
                // The grouping test comes first, so a grouped item always gets the group record;
                // such items are cast to Group.
                if (drawing_item.GetSelectionItem().IsGrouping())
                {
                    w.Write(GROUP_START);
                    // All I can do here is write the entities
                    foreach (SelectionItem s in ((Group)drawing_item).GetSelection())
                    {
                        // Each member is stamped with the group's UniqueId before it is written,
                        // and the change stays on the member.
                        s.GetItem().UniqueId = drawing_item.UniqueId;
                        Trace.Assert(s.IsEntity(), "Grouping should only contain entities");
                        WriteEntity((Entity)s.GetItem(), w, version);
                    }
                    w.Write(GROUP_END);
                }
                else if (drawing_item.IsEntity())
                {
                    // There should NOT be any empty entities in the drawing, but let's be sure
                    if (((Entity)drawing_item).VertexCount > 0)
                    {
                        WriteEntity((Entity)drawing_item, w, version);
                    }
                }
                else if (drawing_item is RulerLine)
                {
                    RulerLine rulerLine = (RulerLine)drawing_item;
                    w.Write(DRAWINGITEM_START);
                    // Ruler record type 2: for each axis, horizontal first, a short flag and a
                    // float; an infinite position is written as flag 0 with value 0.
                    w.Write((short)2);
                    if (!float.IsInfinity(rulerLine.HorizontalPos))
                    {
                        w.Write((short)1);
                        w.Write(rulerLine.HorizontalPos);
                    }
                    else
                    {
                        w.Write((short)0);
                        w.Write((float)0);
                    }
                    if (!float.IsInfinity(rulerLine.VerticalPos))
                    {
                        w.Write((short)1);
                        w.Write(rulerLine.VerticalPos);
                    }
                    else
                    {
                        w.Write((short)0);
                        w.Write((float)0);
                    }
                    w.Write(DRAWINGITEM_END);
                }
                else if (drawing_item is TSquareRulerLine)
                {
                    var tRuler = (TSquareRulerLine)drawing_item;
                    w.Write(DRAWINGITEM_START);
                    // T-square record type 3: start, primary and secondary points as six floats.
                    w.Write((short)3);
                    w.Write(tRuler.Start.X);
                    w.Write(tRuler.Start.Y);
                    w.Write(tRuler.Primary.X);
                    w.Write(tRuler.Primary.Y);
                    w.Write(tRuler.Secondary.X);
                    w.Write(tRuler.Secondary.Y);
                    w.Write(DRAWINGITEM_END);
                }
            }
            // A zero short ends the item list.
            w.Write((short)0);
        }

        public void WriteDrawing(BinaryWriter w, int version)
        {
            WriteSelection(w, GetWorld(), version);
        }

        /// <summary>
        /// Write the drawing to the given file. If no version is given, version 3 is written.
        /// </summary>
        /// <param name="args">file, [version]</param>
        /// <returns></returns>
        public override OperationType Execute(params object[] args)
        {
            // args[0] is the path, which is created or overwritten; args[1], if given, must be a
            // boxed int version, otherwise version 3 is written.
            using (BinaryWriter w = new System.IO.BinaryWriter(new System.IO.FileStream((string)args[0], System.IO.FileMode.Create)))
            {
                if (args.Length > 1)
                {
                    // Prefer the passed in version.
                    WriteDrawing(w, (int)args[1]);
                }
                else
                    WriteDrawing(w);
                w.Close();

                return OperationType.OneTimeOperation;
            }
        }
    }
}
