/*
 * Removes every RulerLine and TSquareRulerLine from the top level of the drawing and raises one
 * drawing-changed notification. No command is recorded.
 */
using System.Collections;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Removes the grid lines.
    /// </summary>
    public class OperationRemoveGridLines : Operation
    {
        #region Methods - Public
        public OperationRemoveGridLines()
        {
        }

        public override Operation NewInstance()
        {
            return new OperationRemoveGridLines();
        }

        public override string GetName()
        {
            return "Remove Grid Lines";
        }

        public override OperationType Execute(params object[] args)
        {
            // Matches are gathered first and removed in a second loop, so the drawing is not
            // changed while it is being enumerated.
            System.Collections.ArrayList list = new System.Collections.ArrayList();

            Drawing world = GetWorld();

            // Build a list of all the grid lines we wish to remove from the world
            foreach (DrawingItem item in world)
            {
                if (item is RulerLine || item is TSquareRulerLine)
                {
                    list.Add(item);
                }
            }

            foreach (DrawingItem item in list)
            {
                world.Remove(item);
            }

            // Raised once, after all removals, so listeners see a single change.
            GetSettings().FireDrawingChanged();

            return OperationType.OneTimeOperation;
        }
        #endregion
    }
}
