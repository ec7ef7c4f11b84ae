/*
 * Stores a copy of the selection, made by CopyAll with the current settings, in the settings'
 * clipboard buffer. The drawing and the command history are left unchanged.
 */
using PartsDesignControl;
using System;

namespace PartsDesignControl.Operation
{
    using XPLIO = IO.OperationWriteXPL;

    public class OperationCopy : Operation
    {

        public OperationCopy()
        {
        }

        override public OperationType Execute(params Object[] args)
        {
            DrawingSettings settings = GetSettings();
            settings.SetClipboardBuffer(GetWorld().GetSelection().CopyAll(settings));
            XPLIO x = new XPLIO();
            return OperationType.OneTimeOperation;
        }

        override public string GetName()
        {
            return "Copy";
        }


        override public Operation NewInstance()
        {
            return new OperationCopy();
        }
    }
}
