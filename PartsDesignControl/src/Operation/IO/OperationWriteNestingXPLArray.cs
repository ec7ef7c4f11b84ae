/*
 * Captures the nesting XPL serialization of the world as a byte array. It initializes an
 * OperationWriteNestingXPL with this operation's context, writes into a MemoryStream and stores
 * the bytes in the ByteBucket passed as args[0]. An optional int in args[1] picks the version;
 * otherwise version 3 is used.
 */
using PartsDesignControl.IO;

namespace PartsDesignControl.Operation.IO
{
    public class OperationWriteNestingXPLArray : Operation
    {

        public OperationWriteNestingXPLArray() : base()
        {

        }

        public override OperationType Execute(params object[] args)
        {
            OperationWriteNestingXPL xplWriter = new OperationWriteNestingXPL();
            xplWriter.Initialize(GetMouse(), GetSettings(), GetWorld());
            var stream = new MemoryStream();
            if (args.Length > 1)
            {
                // Prefer the passed in version.
                xplWriter.WriteDrawing(new BinaryWriter(stream), (int)args[1]);
            }   
            else
                xplWriter.WriteDrawing(new BinaryWriter(stream));

            ((ByteBucket)args[0]).Data = stream.ToArray();
            return OperationType.OneTimeOperation;
        }

        public override string GetName()
        {
            return "Write Nesting XPL Array";
        }

        public override Operation NewInstance()
        {
            return new OperationWriteNestingXPLArray();
        }
    }
}
