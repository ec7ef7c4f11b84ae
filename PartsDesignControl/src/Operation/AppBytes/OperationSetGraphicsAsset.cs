/*
 * Sets or clears bit 0 of AppByte2 on every entity editable within the current selection, the same
 * bit that the graphics-selected check reads.
 */
using PartsDesignControl.Command;
using PartsDesignControl.Operation;
using System;
using System.Drawing;

namespace PartsDesignControl.Operation.AppBytes;

public class OperationSetGraphicsAsset : Operation
{
    public OperationSetGraphicsAsset ()
    {
    }

    public override Operation NewInstance ()
    {
        OperationSetGraphicsAsset op = new OperationSetGraphicsAsset ();
        return op;
    }

    public override Operation.OperationType Execute (params object [] args)
    {
        if (args.Length < 1)
        {
            throw new InvalidOperationParametersException ();
        }

        // args[0] must be a boxed bool; any other type throws InvalidCastException on unboxing.
        bool setBit = (bool)args [0];

        // Search the entire selection for graphics
        foreach (SelectionItem item in GetWorld().GetSelection ())
        {
            var t = item.GetItem ();
            foreach (DrawingItem i in t.GetEditables ())
            {
                if (i.IsEntity ())
                {
                    Entity entity = (Entity)i;
                    if (setBit)
                    {
                        // Keeps bits 1 to 7 and forces bit 0 on, so 0x42 becomes 0x43.
                        entity.AppByte2 = (byte)((entity.AppByte2 & 0xfe) | 0x01);
                    }
                    else
                    {
                        // Clears only bit 0, so 0x43 becomes 0x42 and 0x42 stays the same.
                        entity.AppByte2 = (byte)(entity.AppByte2 & 0xfe);
                    }
                }
            }
        }

        return Operation.OperationType.OneTimeOperation;
    }

    public override string GetName () => "Set Graphics Asset Byte";
}
