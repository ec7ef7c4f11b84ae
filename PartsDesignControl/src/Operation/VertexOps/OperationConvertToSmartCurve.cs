/*
 * Turns the selected segments of one entity into a smart curve. The segments are recolored with
 * the outline color and their entity is selected. A SmartCurveV2Command is run over them and
 * recorded in the history, then the selection is cleared. The resulting entity is added to the
 * editables and selected, unless a group already holds it. The tool always switches back to the
 * pointer.
 */
using PartsDesignControl.Command;
using System.Collections;

namespace PartsDesignControl.Operation.VertexOps
{
    public class OperationConvertToSmartCurve : Operation
    {
        public OperationConvertToSmartCurve()
        {

        }
     
        public override OperationType Execute(params object[] args)
        {
            ArrayList segments = GetWorld().GetSelection().GetSegments();
            if (segments.Count > 0)
            {
                Drawing world = GetWorld();
                // The owning entity is read from the first segment only, and the other segments
                // are not checked against it.
                Entity ent = ((EntitySegmentSelectionItem)segments[0]).GetEntity();

                foreach (EntitySegmentSelectionItem es in segments)
                {
                    world.DrawingSettings.GetColorizer().SetColor(es, world.DrawingSettings.GetColorizer().GetEntityOutlineColor());
                }
                // The whole entity joins the selection before the command is built, so the
                // selection passed to the command includes it.
                world.GetSelection().Add(ent.GetSelectionItem(), true);
                SmartCurveV2Command smartCurveCommand = new SmartCurveV2Command(segments,
                                                             world.GetSelection(),
                                                             world,
                                                             world.DrawingSettings);
                smartCurveCommand.Execute();
                GetHistory().Add(smartCurveCommand);

                // The tint is removed before the selection is emptied, so departing items do not
                // keep the highlight.
                GetSettings().GetColorizer().RemoveFromSelection(world.GetSelection());
                world.GetSelection().RemoveAll(true);

                Entity newEntity = smartCurveCommand.GetNewEntity();
                // A group member is skipped so it is not added again at top level.
                if (newEntity != null && !IsInGroup(newEntity))
                {
                    world.AddEditables(new DrawingItem[] { newEntity });
                    world.DrawingSettings.GetColorizer().SetColor(newEntity.GetSelectionItem(), world.DrawingSettings.GetColorizer().GetSelectedEntityColor());
                    world.GetSelection().Add(newEntity.GetSelectionItem(), true);
                }
            }
            // This also runs when no segments were selected.
            GetWorld().DrawingSettings.SetCurrentTool("New Pointer");
            return OperationType.OneTimeOperation;
        }

        private bool IsInGroup(Entity e)
        {
            foreach (DrawingItem di in GetWorld().Editables)
            {
                if (di is Group g && g.Contains(e)) return true;
            }
            return false;
        }
        public override string GetName() => "Convert To Smart Curve";
        public override Operation NewInstance() => new OperationConvertToSmartCurve();
    }
}
