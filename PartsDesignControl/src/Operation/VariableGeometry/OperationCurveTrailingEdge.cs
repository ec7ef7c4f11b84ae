/*
 * Builds a trailing-edge subtraction command with a curved hood entity made from 5f, false and 0f,
 * runs it at once on the world, then adds it to the history.
 */
using PartsDesignControl.Command;
using PartsDesignControl.Command.VariableGeometry.TrailingEdge;

namespace PartsDesignControl.Operation.VariableGeometry
{
	/// <summary>
	/// Summary description for OperationCurveTrailingEdge.
	/// </summary>
	public class OperationCurveTrailingEdge : Operation
	{
		public OperationCurveTrailingEdge()
		{
		}


		public override string  GetName()
		{
			return "Arc Trailing Edge";
		}

		public override Operation.OperationType Execute(params object[] args)
		{
			//Create the command
			ICommand cmd = new TrailingEdgeSubtractionCommand(GetWorld(), GetSettings(), new CurvedHoodEntity(5f, false, 0f));
			// The command is executed before it is recorded in the history.
			cmd.Execute();	
			GetHistory().Add(cmd);
            return OperationType.OneTimeOperation;
		}


		public override Operation NewInstance()
		{
			return new OperationCurveTrailingEdge();
		}
	}
}
