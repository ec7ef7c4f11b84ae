/*
 * On each mouse down, places a new Label at the current mouse point and adds it straight to the
 * drawing, without a history command.
 */
using PartsDesignControl;
using PartsDesignControl.DrawingItems;

namespace PartsDesignControl.Operation
{
    public class OperationAddLabel : Operation
    {
        public OperationAddLabel()
        {
        }

        override public void MouseDown(DrawingSettings settings, Drawing m)
        {
            // GetMouse returns the drag info stored by Initialize, so this needs Initialize to
            // have run first.
            DrawingItem p = new global::PartsDesignControl.DrawingItems.Label(GetMouse().CurrentPoint);
            m.Add(p);
        }

        override public Operation NewInstance()
        {
            return new OperationAddLabel();
        }

        override public string GetName()
        {
            return "Add Label";
        }
    }

}
