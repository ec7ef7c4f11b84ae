/*
 * Removes every top-level entity whose position has a NaN X, then raises a drawing-changed
 * notification. No history command is recorded.
 */
namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Removes entities that have no valid position
    /// </summary>
    public class OperationRemoveSinglePointEntity : Operation
    {
        #region Operation overrides
        public OperationRemoveSinglePointEntity()
        {
        }

        public override string GetName()
        {
            return "Remove Single Point Entity";
        }

        public override Operation NewInstance()
        {
            return new OperationRemoveSinglePointEntity();
        }

        public override OperationType Execute(params object[] args)
        {
            // Collected first and removed afterwards, so the drawing is not modified while it is
            // being enumerated.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            foreach (DrawingItem item in GetWorld())
            {
                if (item is Entity)
                {
                    System.Drawing.PointF pt = item.EntityPosition;
                    // Only X is tested, so an entity with a NaN Y but a valid X is kept.
                    if (float.IsNaN(pt.X))
                    {
                        list.Add(item);

                    }
                }
            }

            Drawing world = GetWorld();
            foreach (DrawingItem item in list)
            {
                world.Remove(item);
            }

            GetSettings().FireDrawingChanged();

            return OperationType.OneTimeOperation;
        }
        #endregion
    }
}
