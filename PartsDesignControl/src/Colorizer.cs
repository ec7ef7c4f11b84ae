/*
 * Keeps per-item colour state in two maps plus an optional override, and GetColor resolves an item
 * through them in a fixed order: the override, then the item's direct colour, then its keyed
 * colour with the lowest ColorTable priority, then the basic colour. The constructor seeds the
 * production entries of the ColorTable from the theme getters, so those table colours are read
 * from the provider once, when the Colorizer is built.
 */
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.Operation.HLProduction;

namespace PartsDesignControl
{
    /// <summary>
    /// The colours of the drawing. The theme colours come from the customization provider, by the
    /// getter's name without "Get" (for example "CanvasBackgroundColor"), or else the defaults.
    /// Each selection item can carry colours: one set directly (the selection highlight, which
    /// RemoveColor takes off) and named production colours (ColorTable keys); the one of lowest
    /// priority number shows, an item without colours shows in the basic colour.
    /// </summary>
    public class Colorizer
    {
        private readonly ICustomizationProvider mProvider;
        private readonly ColorTable mColorTable = new ColorTable();
        /// <summary>
        /// A direct colour beats every keyed colour of the same item, so a selection highlight set
        /// here hides any production colour until RemoveColor drops it.
        /// </summary>
        private readonly Dictionary<SelectionItem, Color> mDirectColors = new Dictionary<SelectionItem, Color>();
        /// <summary>
        /// Each item's production keys in the order they were added; SetColor keeps each key at
        /// most once per item.
        /// </summary>
        private readonly Dictionary<SelectionItem, List<string>> mKeyedColors = new Dictionary<SelectionItem, List<string>>();
        /// <summary>
        /// When set, GetColor returns this for every item, including null ones.
        /// </summary>
        private Color? mOverride;

        public Colorizer(ICustomizationProvider provider)
        {
            mProvider = provider;
            // Lower priority numbers win in GetColor: an item keyed with both "DEFAULT" (999) and
            // "PLOTTED SELECT" (0) shows the PLOTTED SELECT colour.
            mColorTable.updateColorEntry("DEFAULT", GetProductionDefaultColor(), 999);
            mColorTable.updateColorEntry("DEFAULT SELECT", GetProductionDefaultSelectedColor(), 999);
            mColorTable.updateColorEntry("PLOTTED", GetProductionPlottedColor(), 1);
            mColorTable.updateColorEntry("PLOTTED SELECT", GetProductionPlottedSelectedColor(), 0);
            mColorTable.updateColorEntry("DEFECTIVE", GetProductionDefectiveColor(), 1);
            mColorTable.updateColorEntry("SHEET", GetProductionSheetColor(), 999);
        }

        /// <summary>
        /// Replaces any earlier direct colour of the item; only one can be held at a time.
        /// </summary>
        public void SetColor(SelectionItem item, Color c)
        {
            mDirectColors[item] = c;
        }

        /// <summary>
        /// The item's list is made on first use; adding a key it already holds changes nothing.
        /// </summary>
        public void SetColor(SelectionItem item, string colorKey)
        {
            if (!mKeyedColors.TryGetValue(item, out List<string> keys))
                mKeyedColors[item] = keys = new List<string>();
            if (!keys.Contains(colorKey))
                keys.Add(colorKey);
        }

        /// <summary>
        /// Only the direct colour goes, so an item that also has production keys falls back to its
        /// keyed colour instead of the basic one.
        /// </summary>
        public void RemoveColor(SelectionItem item)
        {
            mDirectColors.Remove(item);
        }

        public void AddFromSelection(Selection s, string colorKey)
        {
            foreach (SelectionItem item in s)
                SetColor(item, colorKey);
        }

        public void RemoveFromSelection(Selection s)
        {
            foreach (SelectionItem item in s)
                RemoveColor(item);
        }

        /// <summary>
        /// Drops only the named key. An item whose list becomes empty keeps its map entry, and
        /// GetColor's Count check then sends it to the basic colour.
        /// </summary>
        public void RemoveFromSelection(Selection s, string colorKey)
        {
            foreach (SelectionItem item in s)
                if (mKeyedColors.TryGetValue(item, out List<string> keys))
                    keys.Remove(colorKey);
        }

        public Color GetColor(SelectionItem item)
        {
            // The override is checked first, before the item is looked at.
            if (mOverride.HasValue)
                return mOverride.Value;
            if (item != null && mDirectColors.TryGetValue(item, out Color c))
                return c;
            // The null checks let a null item reach the basic colour instead of a dictionary
            // lookup on a null key.
            if (item != null && mKeyedColors.TryGetValue(item, out List<string> keys) && keys.Count > 0)
            {
                // The comparison below is strict, so among keys of equal priority the one added
                // first wins; for example "PLOTTED" and "DEFECTIVE" both have priority 1.
                string best = keys[0];
                foreach (string key in keys)
                    if (mColorTable.getPriority(key) < mColorTable.getPriority(best))
                        best = key;
                return mColorTable.getColorValue(best);
            }
            return GetBasicColor();
        }

        /// <summary>Draws every item in <paramref name="c"/> until RemoveOverride (used for images of the drawing).</summary>
        public void OverrideColor(Color c)
        {
            mOverride = c;
        }

        public void RemoveOverride()
        {
            mOverride = null;
        }

        /// <summary>
        /// Without a provider every theme colour is the default passed in here.
        /// </summary>
        private Color Theme(string id, Color defaultColor)
        {
            return mProvider?.GetColor(id) ?? defaultColor;
        }

        private float Size(string id, float defaultValue)
        {
            // The default is also passed to the provider, which returns the size to use.
            return mProvider != null ? mProvider.GetSizeValue(id, defaultValue) : defaultValue;
        }

        public Color GetArtworkVectorColor() => Theme("ArtworkVectorColor", Color.Red);
        public Color GetBasicColor() => Theme("BasicColor", Color.Black);
        public Color GetBoundingBoxColor() => Theme("BoundingBoxColor", Color.Gray);
        /// <summary>
        /// Sizes use the same naming as colours but go through Size instead of Theme.
        /// </summary>
        public float GetBoundingBoxWidth() => Size("BoundingBoxWidth", 0.001f);
        public Color GetButtSeamEdgeMarkColor() => Theme("ButtSeamEdgeMarkColor", Color.FromArgb(194, 66, 245));
        public Color GetCanvasBackgroundColor() => Theme("CanvasBackgroundColor", Color.White);
        public Color GetControlHandleColor() => Theme("ControlHandleColor", Color.Blue);
        public Color GetCoverageLabelColor() => Theme("CoverageLabelColor", Color.Blue);
        public float GetCoverageLabelFontSize() => Size("CoverageLabelFontSize", 10f);
        public Color GetDrawingToolCrosshairColor() => Theme("DrawingToolCrosshairColor", Color.Blue);
        public Color GetEntityFillColor() => Theme("EntityFillColor", Color.White);
        public Color GetEntityOutlineColor() => Theme("EntityOutlineColor", Color.Black);
        public Color GetEntityVectorColor() => Theme("EntityVectorColor", Color.Blue);
        public Color GetGuideEntityColor() => Theme("GuideEntityColor", Color.Green);
        public Color GetHiddenColor() => Theme("HiddenColor", Color.LightGray);
        public Color GetHoodMarkColor() => Theme("HoodMarkColor", Color.Green);
        public Color GetInwardEdgeMarkColor() => Theme("InwardEdgeMarkColor", Color.Red);
        public Color GetMeasureLineTextColor() => Theme("MeasureLineTextColor", Color.Black);
        public Color GetOutwardEdgeMarkColor() => Theme("OutwardEdgeMarkColor", Color.Blue);
        public Color GetPrewrappedEdgeColor() => Theme("PrewrappedEdgeColor", Color.Purple);
        public Color GetProductionDefaultColor() => Theme("ProductionDefaultColor", Color.Black);
        public Color GetProductionDefaultSelectedColor() => Theme("ProductionDefaultSelectedColor", Color.Red);
        public Color GetProductionDefectiveColor() => Theme("ProductionDefectiveColor", Color.GreenYellow);
        public Color GetProductionPlottedColor() => Theme("ProductionPlottedColor", Color.DarkSeaGreen);
        public Color GetProductionPlottedSelectedColor() => Theme("ProductionPlottedSelectedColor", Color.Red);
        public Color GetProductionSheetColor() => Theme("ProductionSheetColor", Color.OrangeRed);
        public Color GetRadiusPreviewColor() => Theme("RadiusPreviewColor", Color.Red);
        public float GetRotationCenterPointSize() => Size("RotationCenterPointSize", 18f);
        public Color GetSelectedEntityColor() => Theme("SelectedEntityColor", Color.Red);
        public Color GetVertexColor() => Theme("VertexColor", Color.Black);
        public Color GetVisualizationBlueColor() => Theme("VisualizationBlueColor", Color.Blue);
        public Color GetVisualizationGreenColor() => Theme("VisualizationGreenColor", Color.Green);
        public Color GetVisualizationRedColor() => Theme("VisualizationRedColor", Color.Red);
        public Color GetWrapEdgePreviewColor() => Theme("WrapEdgePreviewColor", Color.Orange);
    }
}
