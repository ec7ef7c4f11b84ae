using System;
using System.IO;
using PartsDesignControl.Command;
using PartsDesignControl.DrawingItems;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Dumps the shapes in the drawing to a text file.
    /// </summary>
    public class OperationDump : Operation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public OperationDump()
        {
        }

        /// <summary>
        /// OneTimeOperation
        /// </summary>
        /// <param name="args"> args[0] = path of the file to append to</param>
        public override OperationType Execute(params object[] args)
        {
            // Opens in append mode, so repeated dumps pile up in the same file. args[0] must be a
            // string path; any other type fails the cast.
            using (var s = new StreamWriter((string)args[0], true))
            {
                foreach (DrawingItem d in GetWorld().Editables)
                {
                    // Writes a literal "\n", so lines end in LF on every platform.
                    s.Write("Drawing Item: \n");
                    s.Write("\tZorder: " + d.Zorder + "\n");
                    s.Write("\tBounding Rect: " + d.GetBoundingRectangle(true) + "\n");
                    s.Write("\tIS Grouping? " + d.GetSelectionItem().IsGrouping() + "\n");
                    s.Write("\tIs NDE?\t\t" + d.GetSelectionItem().IsNonDrawingElement() + "\n");

                    // Only one level of sub-items is listed. Sub-items that are not entities get
                    // just the "SubItem:" header.
                    foreach (DrawingItem di in d.GetEditables())
                    {
                        s.Write("\tSubItem: \n");
                        if (di.IsEntity())
                        {
                            foreach (Vertex v in ((Entity)di).myVerticies)
                            {
                                s.Write($"\t\t\tVertex: {v.mCount}\n");
                                s.Write($"\t\t\tPos: {v.Position}\n");

                                // A null type prints as empty text after the label.
                                s.Write("\t\t\tIngress Type " + v.IngressType?.ToString() + "\n");
                                s.Write($"\t\t\tIngress CP {v.IngressControlPoint.Position}\n");

                                s.Write("\t\t\tEgress Type " + v.EgressType?.ToString() + "\n");
                                s.Write($"\t\t\tEgress CP {v.EgressControlPoint.Position}\n");
                            }
                        }
                    }
                }
                s.Close();
            }

            return OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Return a new instance of this operation.
        /// </summary>
        /// <returns> new instance </returns>
        public override Operation NewInstance()
        {
            return new OperationDump();
        }

        /// <summary>
        /// Return the name.
        /// </summary>
        /// <returns> name </returns>
        public override string GetName()
        {
            return "Dump";
        }
    }
}
