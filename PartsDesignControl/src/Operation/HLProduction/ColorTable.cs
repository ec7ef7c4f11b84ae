/*
 * Keeps a string-keyed table of colour and priority pairs for the production states DEFAULT,
 * DEFAULT SELECT, PLOTTED, PLOTTED SELECT, DEFECTIVE and SHEET. The parameterless constructor
 * fills in fixed colours. The settings constructor runs it first and then, when settings are
 * given, replaces each colour with the colorizer's production colour while keeping the same
 * priority. Lookups return -1 or black for a key that is not present, but updateColorEntry needs
 * the key to exist already.
 */
using System.Drawing;
using System.Collections;

namespace PartsDesignControl.Operation.HLProduction
{
    public class ColorTable
    {
        private Hashtable mColorLookUp;
        private DrawingSettings mSettings;

        /// <summary>
        /// Mutable pair: updateColorEntry changes the stored instance in place rather than
        /// replacing it.
        /// </summary>
        private class ColorEntry
        {
            public Color colorValue;
            public int colorPriority;

            public ColorEntry(Color colorVal, int priority)
            {
                colorValue = colorVal;
                colorPriority = priority;
            }
        }

        public ColorTable()
        {
            mColorLookUp = new Hashtable();

            mColorLookUp.Add("DEFAULT", new ColorTable.ColorEntry(Color.Black, 999));
            mColorLookUp.Add("DEFAULT SELECT", new ColorTable.ColorEntry(Color.Red, 999));

            mColorLookUp.Add("PLOTTED", new ColorTable.ColorEntry(Color.DarkSeaGreen, 1));
            mColorLookUp.Add("PLOTTED SELECT", new ColorTable.ColorEntry(Color.Red, 0));

            mColorLookUp.Add("DEFECTIVE", new ColorTable.ColorEntry(Color.GreenYellow, 1));

            mColorLookUp.Add("SHEET", new ColorTable.ColorEntry(Color.OrangeRed, 999));
        }

        /// <summary>
        /// Because this() runs first, null settings leave the fixed colours in place; otherwise
        /// every key is overwritten with a fresh entry.
        /// </summary>
        public ColorTable( DrawingSettings settings ) : this()
        {
            mSettings = settings;

            if( mSettings != null )
            {
                Colorizer colorizer = mSettings.GetColorizer();

                mColorLookUp["DEFAULT"] = new ColorTable.ColorEntry(colorizer.GetProductionDefaultColor(), 999);
                mColorLookUp["DEFAULT SELECT"] = new ColorTable.ColorEntry( colorizer.GetProductionDefaultSelectedColor(), 999 );

                mColorLookUp["PLOTTED"] = new ColorTable.ColorEntry( colorizer.GetProductionPlottedColor(), 1);
                mColorLookUp["PLOTTED SELECT"] = new ColorTable.ColorEntry( colorizer.GetProductionPlottedSelectedColor(), 0 );

                mColorLookUp["DEFECTIVE"] = new ColorTable.ColorEntry( colorizer.GetProductionDefectiveColor(), 1 );

                mColorLookUp["SHEET"] = new ColorTable.ColorEntry( colorizer.GetProductionSheetColor(), 999 );
            }
        }

        /// <summary>
        /// The key must already be present: the Hashtable indexer yields null for a missing key,
        /// and the member access on that null throws NullReferenceException.
        /// </summary>
        public void updateColorEntry(string colorKey, Color newColor, int newPriority)
        {
            ((ColorTable.ColorEntry)mColorLookUp[colorKey]).colorValue = newColor;
            ((ColorTable.ColorEntry)mColorLookUp[colorKey]).colorPriority = newPriority;
        }

        /// <summary>
        /// Returns -1 for an absent key. Keys compare with case-sensitive string equality, so
        /// "sheet" does not find "SHEET".
        /// </summary>
        public int getPriority(string colorKey)
        {
            if (mColorLookUp[colorKey] != null)
            {
                return ((ColorTable.ColorEntry)mColorLookUp[colorKey]).colorPriority;
            }
            else
            {
                return -1;
            }
        }

        public Color getColorValue(string colorKey)
        {
            if (mColorLookUp[colorKey] != null)
            {
                return ((ColorTable.ColorEntry)mColorLookUp[colorKey]).colorValue;
            }
            else
            {
                return Color.Black;
            }
        }
    }
}
