/*
 * Calls Normalize on each non-group entity found through GetEditables of every top-level drawing
 * item, then clears the undo history.
 */
namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Normalizes a path around 0,0,0,0, does not work on solid operations yet
    /// </summary>
    public class OperationNormalize : Operation
    {
        #region Methods - Public
        public OperationNormalize()
        {
        }

        public override Operation NewInstance()
        {
            return new OperationNormalize();
        }

        public override string GetName()
        {
            return "Normalize";
        }

        public override OperationType Execute(params object[] args)
        {
            foreach (DrawingItem di_i in GetWorld())
            {
                foreach (DrawingItem di in di_i.GetEditables())
                {
                    if (di.IsEntity())
                    {
                        if (!di.GetSelectionItem().IsGrouping())
                        {
                            ((Entity)di).Normalize();
                        }
                    }
                }
            }

            // The normalization is not recorded as a command. Clearing history stops undo from
            // replaying older commands over the changed entities.
            GetHistory().Clear();

            return OperationType.OneTimeOperation;
        }
        #endregion
    }
}
