/*
 * Defines an exception that keeps a name and a description in private fields; the class exposes
 * neither and passes nothing to its base.
 */
using System;

namespace PartsDesignControl.Operation
{
    //Define exceptions here to keep things clean
    public class OperationException : System.ApplicationException
    {
        private string mName;
        private string mDescription;

        public OperationException(string name, string description)
        {
            mName = name;
            mDescription = description;
        }
    }
}
