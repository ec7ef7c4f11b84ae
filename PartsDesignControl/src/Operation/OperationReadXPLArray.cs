namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Reads XPL bytes held in memory into the drawing, as "Read XPL" reads them from a stream.
    /// </summary>
    public class OperationReadXPLArray : IO.OperationReadXPL
    {
        public OperationReadXPLArray() : base()
        {
        }

        /// <summary>
        /// Reads the drawing items of the XPL bytes into the drawing.
        /// </summary>
        /// <param name="args">byte[] XPL data, [bool select the items read], [bool as one undoable step]</param>
        public override OperationType Execute(params object[] args)
        {
            // args[0] must be a byte[]; an empty args array or another type throws before anything
            // is read.
            byte[] bytes = (byte[])args[0];
            // The two optional flags are false when missing. A value that is present but not a
            // bool throws InvalidCastException.
            bool makeItemSelected = args.Length > 1 && (bool)args[1];
            bool asUndoable = args.Length > 2 && (bool)args[2];

            // Disposing the BinaryReader also closes the MemoryStream it wraps.
            using (BinaryReader r = new BinaryReader(new MemoryStream(bytes)))
            {
                return ReadDrawing(r, 1.0f, makeItemSelected, asUndoable);
            }
        }

        public override string GetName()
        {
            return "Read XPL Array";
        }

        public override Operation NewInstance()
        {
            return new OperationReadXPLArray();
        }
    }
}
