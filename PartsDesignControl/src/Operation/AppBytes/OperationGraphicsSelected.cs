/*
 * Reports, into a caller-supplied ArrayList, whether every entity in the current selection has bit
 * 0 of AppByte2 set, adding "fail" or "pass" strings instead of returning a value.
 */
using PartsDesignControl.Command;
using PartsDesignControl.Operation;
using System;
using System.Collections;
using System.Drawing;

namespace PartsDesignControl.Operation.AppBytes;

public class OperationGraphicsSelected : Operation
{
    public OperationGraphicsSelected ()
    {
    }

    public override Operation NewInstance ()
    {
        OperationGraphicsSelected op = new OperationGraphicsSelected ();
        return op;
    }

    public override bool NotifyOfExecution => false;

    public override Operation.OperationType Execute (params object[] args)
    {
        if (args.Length < 1)
        {
            throw new InvalidOperationParametersException ();
        }
        // The list is filled in place; anything other than an ArrayList makes the cast throw.
        var results = (ArrayList)args [0];

        // Search the entire selection for graphics
        foreach (SelectionItem item in GetWorld().GetSelection ())
        {
            foreach (DrawingItem edit in item.GetItem ().GetEditables())
            {
                // Adds one "fail" per selection item that holds an entity with bit 0 clear; break
                // leaves only the inner loop, so two such items give two entries. Non-entity
                // editables are ignored.
                if (edit is Entity && (((Entity)edit).AppByte2 & 0x01) == 0)
                {
                    results.Add ("fail");
                    break;
                }
            }
        }

        // "pass" needs a non-empty selection and a still-empty list, so a list passed in with
        // existing entries never receives "pass".
        if (GetWorld().GetSelection ().Count () > 0 && results.Count == 0)
        {
            results.Add ("pass");
        }

        return Operation.OperationType.OneTimeOperation;
    }

    public override string GetName () => "All Graphics Selected";
}
