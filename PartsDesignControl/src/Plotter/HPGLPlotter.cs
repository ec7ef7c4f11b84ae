/*
 * Serves as the shared base for the HPGL plotters, supplying the semicolon terminator and ruling
 * out pen-only mode, while leaving command generation to each subclass.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml.Serialization;

namespace PartsDesignControl.Plotter
{
    public abstract class HPGLPlotter : AbstractWindowsRAWPlotter
    {
        /// <summary>
        /// Redeclared as abstract so that every concrete HPGL plotter must supply its own command
        /// builder.
        /// </summary>
        protected abstract override string GetCommandString(IEnumerable drawItems, RectangleF br);

        /// <summary>
        /// Subclasses that use GetTerminatorCharacter end each command with this semicolon.
        /// </summary>
        protected override string GetTerminatorCharacter()
        {
            return ";";
        }
        public override bool UsePenOnly
        {
            get
            {
                return false;
            }
            set
            {
                throw new Exception("UsePenOnly not supported for HPGL Plotters");
            }
        }
    }
}
