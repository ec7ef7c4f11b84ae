/*
 * Calls endBatch on the history to close a batch opened earlier by startBatch, the same pairing
 * OperationSampleProduction uses; arguments are ignored.
 */
namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationEndBatchUndo.
	/// </summary>
	public class OperationEndBatchUndo : Operation
	{
		#region Constructor

		public OperationEndBatchUndo()
        {
		}

        #endregion

        #region Operation Overrides

		public override Operation NewInstance()
		{
			return new OperationEndBatchUndo();
		}


		public override string GetName()
		{
			return "End Batch Undo";
        }


        public override Operation.OperationType Execute( params object[] args )
		{
			GetHistory().endBatch();

            return OperationType.OneTimeOperation;
		}

		#endregion
	}
}
