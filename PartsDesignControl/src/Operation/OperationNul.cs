/*
 * Defines an operation with nothing beyond a name and a factory method, so it relies on every
 * default it inherits from Operation.
 */
namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Does nothing.
    /// </summary>
    public class OperationNul : Operation
    {
        #region Methods - Public
        public OperationNul()
        {
        }

        public override Operation NewInstance()
        {
            return new OperationNul();
        }

        public override string GetName()
        {
            return "Null Operation";
        }
        #endregion
    }
}
