/*
 * Empty class with no state; its constructor does nothing.
 */
using static System.Net.Mime.MediaTypeNames;
using System.Security.Cryptography;

namespace PartsDesignControl.Operation.IO
{
    public class EntityWriter
    {
        public EntityWriter()
        {
        }
    }
}
