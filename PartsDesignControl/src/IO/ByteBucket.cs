namespace PartsDesignControl.IO
{
    /// <summary>
    /// Holds the bytes an operation writes to memory ("Write XPL Array", "Write Nesting XPL Array"),
    /// passed in as its argument and read back by the caller.
    /// </summary>
    public class ByteBucket
    {
        /// <summary>
        /// Null on a new instance; read it only after the operation has assigned it.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
