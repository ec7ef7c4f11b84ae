/*
 * Captures the entity's current bytes when the command is built, not when it runs, so undo
 * restores the values as they stood at construction. Execute and Unexecute share a single setter
 * that writes all three bytes.
 */
namespace PartsDesignControl.Command
{
    /// <summary>Sets an entity's three application bytes (order id and plot status bits); undo restores them.</summary>
    public class CommandApplicationSpecificByteModifier : ICommand
    {
        private Entity mEntity;
        private byte[] mNew;
        private byte[] mOld;

        public CommandApplicationSpecificByteModifier(Entity e, byte appByte1, byte appByte2, byte appByte3)
        {
            mEntity = e;
            mNew = new[] { appByte1, appByte2, appByte3 };
            mOld = new[] { e.AppByte1, e.AppByte2, e.AppByte3 };
        }

        public void Execute()
        {
            Set(mNew);
        }

        public void Unexecute()
        {
            Set(mOld);
        }

        public string GetDescription()
        {
            return "Change Application Bytes";
        }

        /// <summary>
        /// Expects a three-element array; both mNew and mOld are built with exactly three.
        /// </summary>
        private void Set(byte[] b)
        {
            mEntity.AppByte1 = b[0];
            mEntity.AppByte2 = b[1];
            mEntity.AppByte3 = b[2];
        }
    }
}
