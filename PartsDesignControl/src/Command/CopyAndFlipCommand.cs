/*
 * Builds a flipped, shifted copy of a selection in the constructor, and Execute only adds that
 * prepared copy to the drawing while Unexecute removes it again. The constructor clones and
 * flattens the selection and clones every entity or grouping item that has vertices. It sorts the
 * clones into open ones (no ingress on the first vertex and no egress on the last) and the rest.
 * It mirrors all of them with a FlipCommand run at once and then slides them sideways by the
 * selection's width plus the overlap, away from the middle of the first open entity.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

namespace PartsDesignControl.Command
{
    public class CopyAndFlipCommand : ICommand
    {
        private Selection mSelectionNew;
        private Drawing mWorld;
        private DrawingSettings mSettings;
        private float mOverlap;

        /// <summary>
        /// Constructor accepting a selection of entities and data
        /// </summary>
        public CopyAndFlipCommand(Drawing d, DrawingSettings settings, Selection s, float overlap)
        {
            mSelectionNew = new Selection();
            mSettings = settings;
            mOverlap = overlap;

            float horizMove = System.Single.NaN;
            Selection copiedSelection = s.Clone();
            copiedSelection.Flatten();

            ArrayList closedSelectionEntity = new ArrayList();
            ArrayList openSelectionEntity = new ArrayList();

            foreach (SelectionItem si in copiedSelection)
            {
                if (si.IsEntity() || si.IsGrouping())
                {

                    Entity workingEntity = (Entity)((Entity)si.GetItem()).Clone(settings);
                    // The copy must not keep the source's UniqueId, so it starts with none.
                    workingEntity.UniqueId = null;

                    // Entities with no vertices are dropped here and are never copied.
                    if (workingEntity.VertexCount != 0)
                    {
                        workingEntity.Normalize();
                        Vertex v1 = workingEntity.GetVertexAtPosition(0);
                        Vertex v2 = workingEntity.GetVertexAtPosition(workingEntity.VertexCount - 1);

                        if (v1.IngressType == VertexType.None && v2.EgressType == VertexType.None)
                        {
                            openSelectionEntity.Add(workingEntity);
                        }
                        else
                        {
                            closedSelectionEntity.Add(workingEntity);
                        }
                    }

                }
            }

            // openSelectionEntity[0] below depends on at least one open entity being present.
            Trace.Assert(openSelectionEntity.Count >= 1, "Must have atleast one open entity");

            Selection newSelection = new Selection();
            foreach (Entity selEntity in closedSelectionEntity)
            {
                newSelection.Add(selEntity.GetSelectionItem(), true);
                mSelectionNew.Add(selEntity.GetSelectionItem(), true);
            }
            foreach (Entity selEntity in openSelectionEntity)
            {
                newSelection.Add(selEntity.GetSelectionItem(), true);
                mSelectionNew.Add(selEntity.GetSelectionItem(), true);
            }

            Entity prevEntity = (Entity)openSelectionEntity[0];
            Vertex v1prev = prevEntity.GetVertexAtPosition(0);
            Vertex v2prev = prevEntity.GetVertexAtPosition(prevEntity.VertexCount - 1);
            // ms is the x midpoint between the first open entity's two end vertices; for end x
            // values 10 and 30 it is 10 + 20 / 2 = 20.
            float ms = Math.Min(v1prev.Position.X, v2prev.Position.X) + (Math.Abs(v1prev.Position.X - v2prev.Position.X) / 2);

            RectangleF selectionRect = newSelection.GetBoundingRectangle(false);
            // If the selection's centre lies left of ms the copy moves right by its width,
            // otherwise left; with Left 0, Width 40 and ms 20 the centre 20 is not less than 20,
            // so horizMove is -40.
            if (selectionRect.Left + selectionRect.Width / 2 < ms)
            {
                horizMove = selectionRect.Width;
            }
            else
            {
                horizMove = -selectionRect.Width;
            }


            {
                // The flip runs on the cloned entities right away and is not kept as its own undo
                // step; Unexecute removes the copies as a whole.
                ICommand c = new FlipCommand(d, settings, newSelection, FlipCommand.FlipType.FlipHorizontal);
                c.Execute();

                PositionTransformMode prevMode = mSettings.GetArtworkLayoutMode();
                // The layout mode is forced to Both only for the translate and put back right
                // after.
                mSettings.SetArtworkLayoutMode(PositionTransformMode.Both);
                // Math.Sign adds the overlap in the same direction as the move, so width 40 and
                // overlap 2 gives 42 or -42; with zero width the sign is 0 and the overlap is
                // ignored.
                newSelection.Translate(horizMove + Math.Sign(horizMove) * mOverlap, 0);
                mSettings.SetArtworkLayoutMode(prevMode);

            }

            mWorld = d;
            mSettings = settings;
        }

        /// <summary>
        /// Method to execute the command
        /// </summary>
        public void Execute()
        {
            // mSelectionNew was filled from the same cloned entities that were flipped and moved
            // through newSelection, so those entities are what gets added here.
            mSelectionNew.AddToDrawing(mWorld);
        }


        /// <summary>
        /// Method to unexecute the command
        /// </summary>
        public void Unexecute()
        {
            mSelectionNew.RemoveFromDrawing(mWorld);
        }

        /// <summary>
        /// Get command description
        /// </summary>
        /// <returns>Command description</returns>
        public string GetDescription()
        {
            return "Copy And Flip Selection";
        }

    }
}
