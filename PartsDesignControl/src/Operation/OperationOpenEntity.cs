/*
 * Opens an entity at one of its vertices when the user clicks. On mouse down it hit-tests every
 * entity among the drawing's editables at the current mouse point. For the first hit vertex that
 * has both an ingress and an egress type, it runs an OpenEntityCommand and adds it to history.
 * Initialization clears the selection before base initialization runs, and the tool asks for the
 * selection to be wiped and vertices to be shown.
 */
using PartsDesignControl.Command;
namespace PartsDesignControl.Operation
{
    public class OperationOpenEntity : Operation
    {
        public OperationOpenEntity()
        {

        }

        public override string GetMouseUpCursorName()
        {
#pragma warning disable CA1416 // 此呼叫站台可在所有平台上使用
            return "ecut32.ICO";
#pragma warning restore CA1416 // 此呼叫站台可在所有平台上使用
        }

        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            // The inner break only leaves the inner loop, so this flag lets the outer loop stop as
            // well; a click therefore runs at most one command, even if several entities share the
            // vertex point.
            bool commandExe = false;
            foreach (DrawingItem item in m.Editables)
            {
                foreach (DrawingItem editableitem in item.GetEditables())
                {
                    // Only entities are hit-tested; other editable items are skipped, and a miss
                    // yields a null result.
                    if (editableitem.IsEntity())
                    {
                        Entity e = (Entity)editableitem;
                        //figure out the index of corner picked
                        SelectionItem result = e.HitTest((float)GetMouse().CurrentPoint.X, (float)GetMouse().CurrentPoint.Y);
                        //If selected item is a vertex, go and perform open entity command
                        if (result != null && result.IsVertex())
                        {
                            Vertex currentVertex = (Vertex)result.GetItem();
                            //If vertex currently selected is both an ingress and an egress vertex then perform Open Entity command
                            if (currentVertex != null && currentVertex.IngressType != VertexType.None && currentVertex.EgressType != VertexType.None)
                            {
                                // The command is executed before it is pushed to history, so
                                // history holds only commands that have already been applied.
                                OpenEntityCommand oc = new OpenEntityCommand(m, GetSettings(), (Entity)editableitem, (Vertex)result.GetItem());
                                oc.Execute();
                                GetHistory().Add(oc);
                                commandExe = true;
                                break;
                            }
                        }
                    }
                }
                if (commandExe)
                    break;
            }
        }

        public override Operation NewInstance()
        {
            return new OperationOpenEntity();
        }

        public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            RemoveSelection(s, w);
            base.OnInitialize(m, s, w); ;
        }

        public override string GetName()
        {
            return "Open Entity";
        }

        public override bool WipeSelection()
        {
            return true;
        }

        public override bool ShouldDisplayVerticies()
        {
            return true;
        }
    }
}
