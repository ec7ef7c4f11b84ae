/*
 * Turns one drawing mode on or off in the settings as a one-time operation, driven entirely by its
 * two arguments.
 */
namespace PartsDesignControl.Operation.AlternateEntry;

public class OperationSetDrawingMode : Operation
{
    public OperationSetDrawingMode ()
    {
    }

    public override Operation NewInstance ()
    {
        OperationSetDrawingMode op = new OperationSetDrawingMode ();

        return op;
    }

    public override string GetName () => "Set Drawing Mode";

    public override Operation.OperationType Execute (params object [] args)
    {
        // Expects a DrawingModes value and then a bool; too few arguments or the wrong types throw
        // before any setting changes. True sets the mode and false unsets it.
        if (args.Length < 2 || !(args [0] is DrawingModes) || !(args [1] is bool))
        {
            throw new InvalidOperationParametersException ();
        }

        var mode = (DrawingModes)args [0];
        bool setMode = (bool)args [1];

        if (setMode)
        {
            GetSettings ().SetDrawingMode (mode);
        }
        else
        {
            GetSettings ().UnSetDrawingMode (mode);
        }

        return Operation.OperationType.OneTimeOperation;
    }
}
