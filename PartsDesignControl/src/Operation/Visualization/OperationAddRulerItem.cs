/*
 * Adds one horizontal or vertical RulerLine as a one-time operation. The first argument picks the
 * ruler type, with horizontal as the default. The second argument asks for the ruler to be placed
 * at the mouse, and it is read only on a left click. Otherwise the ruler goes through the centre
 * of the current selection, and with neither a click position nor a selection nothing is added.
 */
using System;
using System.Linq;

namespace PartsDesignControl.Operation.Visualization
{
    public class OperationAddRulerItem : Operation
    {
        public enum RulerTypes
        {
            HorizontalRuler,
            VerticalRuler,
        }

        public OperationAddRulerItem()
        {
        }

        public override OperationType Execute(params Object[] args)
        {
            RulerTypes selectedrulertype1 = RulerTypes.HorizontalRuler;
            bool spawnRulerAtClickLocation = false;
            if (args.Length != 0)
            {
                selectedrulertype1 = (RulerTypes)args[0];
            }

            // The click-location flag is honoured only for the left button; any other button falls
            // back to the selection centre.
            if (GetMouse().Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (args.Length > 1)
                {
                    spawnRulerAtClickLocation = (bool)args[1];
                }
            }

            // For example, a right click with arguments (VerticalRuler, true) and an empty
            // selection adds nothing, yet the operation still returns OneTimeOperation.
            if (spawnRulerAtClickLocation || GetWorld().GetSelection().Count() > 0)
            {
                switch (selectedrulertype1)
                {
                    case RulerTypes.HorizontalRuler:
                        RulerLine hr;
                        if (!spawnRulerAtClickLocation)
                        {
                            // A horizontal ruler passes PositiveInfinity as its X and a real Y;
                            // the vertical case below does the reverse.
                            hr = new RulerLine(GetSettings(), float.PositiveInfinity, GetWorld().GetSelection().CenterPoint.Y);
                        }
                        else
                        {
                            hr = new RulerLine(GetSettings(), float.PositiveInfinity, (float)GetMouse().CurrentPoint.Y);
                        }
                        GetWorld().Add(hr);
                        break;
                    case RulerTypes.VerticalRuler:                        
                        RulerLine vr;
                        if (!spawnRulerAtClickLocation)
                        {
                            vr = new RulerLine(GetSettings(), GetWorld().GetSelection().CenterPoint.X, float.PositiveInfinity);
                        }
                        else
                        {
                            vr = new RulerLine(GetSettings(), (float)GetMouse().CurrentPoint.X, float.PositiveInfinity);
                        }
                        GetWorld().Add(vr);
                        break;
                    default:
                        break;
                }
            }
            return OperationType.OneTimeOperation;
        }

        public override Operation NewInstance()
        {
            return new OperationAddRulerItem();
        }

        public override string GetName()
        {
            return "Add Ruler Item";
        }
    }
}
