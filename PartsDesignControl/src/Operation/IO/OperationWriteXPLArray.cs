/*
 * Serializes the world into memory with OperationWriteXPL, sharing this operation's mouse,
 * settings and world, and hands the bytes to the ByteBucket in args[0]. args[1], if present, is an
 * int version; otherwise version 3 is used.
 */
using PartsDesignControl.IO;

namespace PartsDesignControl.Operation.IO
{
    public class OperationWriteXPLArray : Operation
    {

        public OperationWriteXPLArray() : base()
        {

        }

        public override OperationType Execute(params object[] args)
        {
            OperationWriteXPL xplWriter = new OperationWriteXPL();
            xplWriter.Initialize(GetMouse(), GetSettings(), GetWorld());
            using (var stream = new MemoryStream())
            {
                // The inner using disposes the writer before ToArray runs; MemoryStream.ToArray
                // still returns the data of a closed stream.
                using (var writer = new BinaryWriter(stream))
                {
                    if (args.Length > 1)
                    {
                        // Prefer the passed in version.
                        xplWriter.WriteDrawing(writer, (int)args[1]);
                    }
                    else
                        xplWriter.WriteDrawing(writer);
                }
                ((ByteBucket)args[0]).Data = stream.ToArray();
            }
                
            return OperationType.OneTimeOperation;
        }

        public override string GetName()
        {
            return "Write XPL Array";
        }

        public override Operation NewInstance()
        {
            return new OperationWriteXPLArray();
        }
    }
}
