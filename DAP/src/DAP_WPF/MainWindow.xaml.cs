#region NameSpaces

// WPF/System
using System;
using DAP.Feature;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Printing;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Serialization;

// App Internals
using System.Linq;
using MelbeRa.DesignStudio;
using ZALRERIO.Dto;

using ZALRERIO.Dto.Common;
using Localization = DAP.Localization;

#endregion NameSpaces

namespace DAP_WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Fluent.RibbonWindow, IMainWindow
    {
        /// <summary>
        /// Writes localized text onto the main window's backstage items, ribbon buttons and tabs by
        /// looking up one resource key for each Header and ToolTip. Every line is a plain overwrite
        /// of a property, so calling the method again after a language change replaces all earlier
        /// text. The whole body sits in one try block: the first lookup or assignment that throws
        /// ends the pass, and every control after it keeps whatever text it held before.
        /// </summary>
        private void ApplyToolbarTranslations()
        {
            // One try covers every assignment and both helper calls, with no guard per control.
            // Order therefore matters: a failure near the top leaves the tabs, the ribbon groups
            // and the long tooltip block at the end unchanged for this call.
            try
            {
                // File Menu Items - Toolbar Section
                BsDesignBrowser.Header = Localization.LanguageManager.GetApplicationString("Action.DesignBrowser", "Design Browser");
                // Each backstage Header comes from an "Action." key paired with an English literal
                // that matches the item's usual caption, e.g. "Action.New" with "New". Several of
                // these keys are looked up again for the same item's ToolTip below.
                BsNewFile.Header = Localization.LanguageManager.GetApplicationString("Action.New", "New");
                // The Header literals carry no shortcut text. Shortcuts such as Ctrl+O and Ctrl+S
                // appear only in the "Tooltip." literals set a few lines further down.
                BsOpenFile.Header = Localization.LanguageManager.GetApplicationString("Action.Open", "Open");
                // Save and Save As take their captions from separate keys ("Action.Save",
                // "Action.SaveAs"), so the two items can be translated independently.
                BsSaveRevision.Header = Localization.LanguageManager.GetApplicationString("Action.Save", "Save");
                BsSaveAsRevision.Header = Localization.LanguageManager.GetApplicationString("Action.SaveAs", "Save As");
                // "Action.ImportTemplate" with the same literal is used again for this item's
                // ToolTip below, so Header and ToolTip come from one identical lookup.
                BsImportTempPattern.Header = Localization.LanguageManager.GetApplicationString("Action.ImportTemplate", "Import Template Pattern");
                // The Import Center caption uses "Action.ImportCenter". Its ToolTip uses a
                // separate "Tooltip.ImportCenter" key that carries a longer description of
                // importing vectors and images.
                BsEPSImport.Header = Localization.LanguageManager.GetApplicationString("Action.ImportCenter", "Import Center");
                // Although the plot buttons carry the Tb prefix, their captions are set in this
                // File section. "Action.Plot" is paired with "Plot All", which sets it apart from
                // the Plot Selected caption on the next line.
                TbPlot.Header = Localization.LanguageManager.GetApplicationString("Action.Plot", "Plot All");
                TbPlotSelected.Header = Localization.LanguageManager.GetApplicationString("Action.PlotSelected", "Plot Selected");
                // TbPatternCustomizer's Header key "Action.CustomizePattern" is paired with
                // "Pattern Options". Its ToolTip, set near the end, uses
                // "Tooltip.CustomizePattern" with "Customize Pattern", so caption and tooltip can
                // read differently.
                TbPatternCustomizer.Header = Localization.LanguageManager.GetApplicationString("Action.CustomizePattern", "Pattern Options");
                // BsAdvancedSettings takes "Action.PlotterSettings" for both Header and ToolTip,
                // with the same "Plotter Settings" literal each time.
                BsAdvancedSettings.Header = Localization.LanguageManager.GetApplicationString("Action.PlotterSettings", "Plotter Settings");
                // The ToolTip below uses the same "Action.PlotLabelFormatSettings" key but the
                // literal "Plot Label Format Settings". Because the key is shared, both properties
                // come from one lookup of that key and differ only in the literal passed alongside
                // it.
                BsPlotLabelSettings.Header = Localization.LanguageManager.GetApplicationString("Action.PlotLabelFormatSettings", "Plot Label Settings");
                // The reprint item's Header uses "Action.ReprintPlotLabel". Its ToolTip looks up a
                // different key, "Action.PreviousPlotLabels", so the two texts are translated
                // separately.
                BsReprintPlotLabel.Header = Localization.LanguageManager.GetApplicationString("Action.ReprintPlotLabel", "Reprint Plot Label");
                // The print-artwork backstage item uses "Action.PrintArtwork" for both its Header
                // and its ToolTip, with the same literal.
                BsPathObfuscationDemo.Header = Localization.LanguageManager.GetApplicationString("Action.PrintArtwork", "Print Artwork");
                // The Header literal "Refresh Preferences" has no ellipsis. The ToolTip below
                // passes the same key with "Refresh Preferences...".
                BsRefreshPrefs.Header = Localization.LanguageManager.GetApplicationString("Action.RefreshPreferences", "Refresh Preferences");
                // Exit is the last backstage caption. Its ToolTip reuses "Action.Exit" with the
                // identical literal.
                BsExit.Header = Localization.LanguageManager.GetApplicationString("Action.Exit", "Exit");

                // Backstage Toolbar Buttons - Tooltips
                BsDesignBrowser.ToolTip = Localization.LanguageManager.GetApplicationString("Action.DesignBrowser", "Design Browser...");
                // From here the backstage tooltips mostly use "Tooltip." keys whose literals embed
                // the keyboard shortcut in parentheses, e.g. "New (Ctrl+N)". This is display text
                // only; nothing in this method binds the keys.
                BsNewFile.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.New", "New (Ctrl+N)");
                BsOpenFile.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Open", "Open (Ctrl+O)");
                BsSaveRevision.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Save", "Save (Ctrl+S)");
                // The Ctrl+Shift+S in this literal is descriptive only. Changing the actual
                // binding elsewhere would not update this text.
                BsSaveAsRevision.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.SaveAs", "Save As (Ctrl+Shift+S)");
                // This tooltip looks up the same "Action.ImportTemplate" key and literal as the
                // item's Header above.
                BsImportTempPattern.ToolTip = Localization.LanguageManager.GetApplicationString("Action.ImportTemplate", "Import Template Pattern");
                // The literal contains an em dash. The source file's encoding has to preserve it
                // for the text to appear as written.
                BsEPSImport.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ImportCenter", "Import Center — import artwork from vectors and images");
                BsAdvancedSettings.ToolTip = Localization.LanguageManager.GetApplicationString("Action.PlotterSettings", "Plotter Settings");
                // The key is shared with the Header above. Only the English literal adds the word
                // "Format".
                BsPlotLabelSettings.ToolTip = Localization.LanguageManager.GetApplicationString("Action.PlotLabelFormatSettings", "Plot Label Format Settings");
                // This tooltip draws on "Action.PreviousPlotLabels", not the
                // "Action.ReprintPlotLabel" key used for the caption.
                BsReprintPlotLabel.ToolTip = Localization.LanguageManager.GetApplicationString("Action.PreviousPlotLabels", "Previous Plot Labels");
                BsPathObfuscationDemo.ToolTip = Localization.LanguageManager.GetApplicationString("Action.PrintArtwork", "Print Artwork");
                // The ellipsis appears only in this literal. The Header lookup of the same key
                // passes the shorter form.
                BsRefreshPrefs.ToolTip = Localization.LanguageManager.GetApplicationString("Action.RefreshPreferences", "Refresh Preferences...");
                BsExit.ToolTip = Localization.LanguageManager.GetApplicationString("Action.Exit", "Exit");

                // Select Group
                TbSelectAll.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.SelectAll", "Select All (Ctrl+A)");
                // In the Select group, tooltips are assigned before the captions of the same
                // controls. Header and ToolTip are independent properties, so the order between
                // them has no effect.
                TbUnselectAll.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.UnselectAll", "Unselect All (Ctrl+U)");
                TbGroup.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Group", "Group (Ctrl+G)");
                TbUngroup.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Ungroup", "Ungroup (Ctrl+Shift+G)");
                // Single-key shortcuts such as "(M)" are written into the literal just like the
                // modifier combinations.
                TbIncrementalMove.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.IncrementalMove", "Incremental Move (M)");
                TbMovePrecise.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.MovePrecise", "Move Precise (Ctrl+M)");
                // Rotate Form's caption is set in the tool-header section below with
                // "Action.RotateForm". This line sets only the tooltip.
                TbRotateForm.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.RotateForm", "Rotate Form (Ctrl+R)");
                TbConvertToSmartCurve.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ConvertToSmartCurve", "Convert To Smart Curve (Shift+F6)");
                TbConvertEntityToSegments.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ConvertEntityToSegments", "Convert Entity To Segments (F7)");
                TbConvertEntityToCurve.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ConvertEntityToCurve", "Convert Entity To Curve (F8)");
                // The V4 conversion has its own "Tooltip.ConvertEntityToCurveV4" key, separate
                // from the plain entity-to-curve key on the line above.
                TbConvertEntityToCurveV4.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ConvertEntityToCurveV4", "Convert Entity To Curve V4 (Ctrl+Alt+F8)");
                // TbAutoArrange's tooltip and its Header further down use different keys that
                // happen to share the literal "Auto Arrange".
                TbAutoArrange.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AutoArrange", "Auto Arrange");

                // Tool Headers
                TbHook.Header = Localization.LanguageManager.GetApplicationString("Tooltip.EditMode", "Edit Mode");
                // TbTapeMeasure is captioned from "Action.Measure". Its ToolTip later uses
                // "Tooltip.TapeMeasure" with "Tape Measure".
                TbTapeMeasure.Header = Localization.LanguageManager.GetApplicationString("Action.Measure", "Measure");
                // TbCleaver and TbEraser are captioned "Add Points" and "Remove Points". Their
                // tooltips use the matching "Tooltip.AddPoints" and "Tooltip.RemovePoints" keys.
                TbCleaver.Header = Localization.LanguageManager.GetApplicationString("Action.AddPoints", "Add Points");
                TbEraser.Header = Localization.LanguageManager.GetApplicationString("Action.RemovePoints", "Remove Points");
                TbOpenEntity.Header = Localization.LanguageManager.GetApplicationString("Action.OpenEntity", "Open Entity");
                TbRadiusCorner.Header = Localization.LanguageManager.GetApplicationString("Action.RadiusCorner", "Radius");
                // "WrapEdge" has no "Action." prefix, unlike its neighbours. The two-line tooltips
                // near the end also use unprefixed "WrapEdgeDesc" and "RadiusCornerDesc" keys.
                TbWrapEdge.Header = Localization.LanguageManager.GetApplicationString("WrapEdge", "Wrap");
                TbCloseEntity.Header = Localization.LanguageManager.GetApplicationString("Action.CloseEntity", "Close Entity");
                TbMarkHood.Header = Localization.LanguageManager.GetApplicationString("Action.MarkHood", "Mark Hood");
                TbMarkExtendable.Header = Localization.LanguageManager.GetApplicationString("Action.MarkExtendable", "Mark Extendable");
                // This Header uses the "Tooltip.MarkPreWrapEdge" key. The ToolTip later passes the
                // same key with "Mark PreWrap Edge", so only the literal differs.
                TbMarkPreWrapEdge.Header = Localization.LanguageManager.GetApplicationString("Tooltip.MarkPreWrapEdge", "Mark Pre-Wrap");
                TbMarkButtSeam.Header = Localization.LanguageManager.GetApplicationString("Action.MarkButtSeam", "Mark Butt Seam");
                TbArrangeArtwork.Header = Localization.LanguageManager.GetApplicationString("Action.ArrangeArtwork", "Arrange Art");
                // TbPointer is captioned "Select" through "Action.Select". Its "Tooltip.Select"
                // text adds the "(S)" shortcut.
                TbPointer.Header = Localization.LanguageManager.GetApplicationString("Action.Select", "Select");
                TbSelectAll.Header = Localization.LanguageManager.GetApplicationString("Action.SelectAll", "Select All");
                TbUnselectAll.Header = Localization.LanguageManager.GetApplicationString("Action.UnselectAll", "Unselect All");
                // TbZoomIn is captioned "Zoom to Selected Area" rather than a plain zoom-in label.
                // The tooltip uses "Tooltip.ZoomToSelectedArea".
                TbZoomIn.Header = Localization.LanguageManager.GetApplicationString("Action.ZoomToSelectedArea", "Zoom to Selected Area");
                TbZoomExtends.Header = Localization.LanguageManager.GetApplicationString("Action.FitToScreen", "Fit To Screen");
                TbMoveCanvas.Header = Localization.LanguageManager.GetApplicationString("Action.MoveCanvas", "Move Canvas");
                TbCut.Header = Localization.LanguageManager.GetApplicationString("Action.Cut", "Cut");
                TbCopy.Header = Localization.LanguageManager.GetApplicationString("Action.Copy", "Copy");
                TbPaste.Header = Localization.LanguageManager.GetApplicationString("Action.Paste", "Paste");
                TbDelete.Header = Localization.LanguageManager.GetApplicationString("Action.Delete", "Delete");
                TbUndo.Header = Localization.LanguageManager.GetApplicationString("Action.Undo", "Undo");
                TbRedo.Header = Localization.LanguageManager.GetApplicationString("Action.Redo", "Redo");
                // The drawing tools from here to the arrow each take a single "Action." key for
                // the caption. The descriptive "Tooltip.Drag…" and "Tooltip.Sized…" keys come
                // later.
                TbPathConstruct.Header = Localization.LanguageManager.GetApplicationString("Action.DrawPath", "Draw Path");
                TbPathMerge.Header = Localization.LanguageManager.GetApplicationString("Action.PathMerge", "Path Merge");
                TbDragRect.Header = Localization.LanguageManager.GetApplicationString("Action.DrawRectangle", "Rectangle");
                TbRoundedRect.Header = Localization.LanguageManager.GetApplicationString("Action.DrawRoundedRect", "Rounded Rect");
                TbDragEllipse.Header = Localization.LanguageManager.GetApplicationString("Action.DrawCircle", "Ellipse");
                TbSizedRect.Header = Localization.LanguageManager.GetApplicationString("Action.SizedRectangle", "Sized Rectangle");
                TbSizedEllipse.Header = Localization.LanguageManager.GetApplicationString("Action.SizedEllipse", "Sized Ellipse");
                TbDrawText.Header = Localization.LanguageManager.GetApplicationString("Action.AddText", "Add Text");
                TbDrawInsArrow.Header = Localization.LanguageManager.GetApplicationString("Action.DrawArrow", "Arrow");
                TbRotate.Header = Localization.LanguageManager.GetApplicationString("Action.Rotate", "Rotate");
                TbResize.Header = Localization.LanguageManager.GetApplicationString("Action.Resize", "Resize");
                // TbToolBarResize is captioned "Stretch" through "Action.Stretch", not a resize
                // key.
                TbToolBarResize.Header = Localization.LanguageManager.GetApplicationString("Action.Stretch", "Stretch");
                // TbPreciseScale is captioned from "Action.Offset". Its ToolTip later uses
                // "Tooltip.OffsetTool" with "Offset Tool".
                TbPreciseScale.Header = Localization.LanguageManager.GetApplicationString("Action.Offset", "Offset");
                TbAutoRotate.Header = Localization.LanguageManager.GetApplicationString("Action.AutoRotate", "Auto Rotate");
                // The Header takes "Tooltip.RotateToHorizontal" with the short "Auto H.". The
                // ToolTip near the end passes the same key with "Rotate entity H".
                TbAutoRotate2Horz.Header = Localization.LanguageManager.GetApplicationString("Tooltip.RotateToHorizontal", "Auto H.");
                TbIncrementalMove.Header = Localization.LanguageManager.GetApplicationString("Action.IncrementalMove", "Incremental Move");
                TbMovePrecise.Header = Localization.LanguageManager.GetApplicationString("Action.MovePrecise", "Move Precise");
                TbRotateForm.Header = Localization.LanguageManager.GetApplicationString("Action.RotateForm", "Rotate Form");
                // These literals contain the degree sign, and the conversion captions below
                // contain "→". The file encoding must keep those characters for the literals to
                // show correctly.
                TbRotate90.Header = Localization.LanguageManager.GetApplicationString("Action.Rotate90Clockwise", "90° CW");
                TbRotate270.Header = Localization.LanguageManager.GetApplicationString("Action.Rotate90CounterClockwise", "90° CCW");
                TbSeg2Curve.Header = Localization.LanguageManager.GetApplicationString("Action.ConvertToCurve", "To Curve");
                TbCurve2Seg.Header = Localization.LanguageManager.GetApplicationString("Action.ConvertToStraightLine", "Straighten");
                TbConvertToSmartCurve.Header = Localization.LanguageManager.GetApplicationString("Action.ConvertToSmartCurve", "Smart Curve");
                // The arrow in "Entity→Seg" is part of the literal only. The key
                // "Action.ConvertEntityToSegments" is plain ASCII.
                TbConvertEntityToSegments.Header = Localization.LanguageManager.GetApplicationString("Action.ConvertEntityToSegments", "Entity→Seg");
                TbConvertEntityToCurve.Header = Localization.LanguageManager.GetApplicationString("Action.ConvertEntityToCurve", "Entity→Curve");
                TbConvertEntityToCurveV4.Header = Localization.LanguageManager.GetApplicationString("Action.ConvertEntityToCurveV4", "Curve V4");
                // TbCopyAndFlipRight is captioned "Mirror". Its tooltip adds the F11 shortcut.
                TbCopyAndFlipRight.Header = Localization.LanguageManager.GetApplicationString("Action.Mirror", "Mirror");
                TbCopyAndArrange.Header = Localization.LanguageManager.GetApplicationString("Action.CopyAndArrange", "Copy & Arrange");
                TbFlipHoriz.Header = Localization.LanguageManager.GetApplicationString("Action.FlipHorizontally", "Flip H.");
                TbFlipVert.Header = Localization.LanguageManager.GetApplicationString("Action.FlipVertically", "Flip V.");
                TbGroup.Header = Localization.LanguageManager.GetApplicationString("Action.Group", "Group");
                // The key spells "UnGroup" with a capital G, while the tooltip key is
                // "Tooltip.Ungroup". Keys are passed exactly as written here.
                TbUngroup.Header = Localization.LanguageManager.GetApplicationString("Action.UnGroup", "Ungroup");
                TbAutoArrange.Header = Localization.LanguageManager.GetApplicationString("Action.AutoArrange", "Auto Arrange");
                // The Align dropdown's caption is "Align". Its ToolTip near the end looks up
                // "Action.AlignCenter", the key also used for TbAlignHorizontalCenter's caption.
                TbAlignDropdown.Header = Localization.LanguageManager.GetApplicationString("Action.Align", "Align");
                TbAlignLeft.Header = Localization.LanguageManager.GetApplicationString("Action.AlignLeft", "Align Left");
                TbAlignRight.Header = Localization.LanguageManager.GetApplicationString("Action.AlignRight", "Align Right");
                TbAlignTop.Header = Localization.LanguageManager.GetApplicationString("Action.AlignTop", "Align Top");
                TbAlignBottom.Header = Localization.LanguageManager.GetApplicationString("Action.AlignBottom", "Align Bottom");
                // "Action.AlignCenter" feeds both this caption and the Align dropdown's tooltip.
                TbAlignHorizontalCenter.Header = Localization.LanguageManager.GetApplicationString("Action.AlignCenter", "Align Center");
                TbAlignMiddle.Header = Localization.LanguageManager.GetApplicationString("Action.AlignMiddle", "Align Middle");
                // The Distribute dropdown's tooltip later reuses "Action.DistributeHorizontal",
                // the key of the child item on the next line.
                TbDistributeDropdown.Header = Localization.LanguageManager.GetApplicationString("Action.Distribute", "Distribute");
                TbDistributeHorizontal.Header = Localization.LanguageManager.GetApplicationString("Action.DistributeHorizontal", "Distribute Horizontal");
                TbDistributeVertical.Header = Localization.LanguageManager.GetApplicationString("Action.DistributeVertical", "Distribute Vertical");
                // The smooth, sharp and symmetric captions share their "Action." keys with their
                // tooltips. Only the tooltip literals add the word "Curve".
                TbCurveSmooth.Header = Localization.LanguageManager.GetApplicationString("Action.Smooth", "Smooth");
                TbCurveSharp.Header = Localization.LanguageManager.GetApplicationString("Action.Sharp", "Sharp");
                TbCurveSymmetric.Header = Localization.LanguageManager.GetApplicationString("Action.Symmetrical", "Symmetric");
                TbNormalize.Header = Localization.LanguageManager.GetApplicationString("Action.Normalize", "Normalize");
                TbWindowVisorCutDown.Header = Localization.LanguageManager.GetApplicationString("Action.VisorCutDown", "Visor Cut Down");
                TbBisectEntity.Header = Localization.LanguageManager.GetApplicationString("Action.BisectEntity", "Bisect Entity");
                // Split's Header and ToolTip are set together here, unlike most controls, whose
                // tooltips are grouped in a later block. The tooltip carries the Ctrl+B shortcut.
                TbAdvancedEntitySplit.Header = Localization.LanguageManager.GetApplicationString("Action.Split", "Split");
                TbAdvancedEntitySplit.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Split", "Split (Ctrl+B)");
                // Free Split is the single-key variant: its tooltip literal shows "(B)", against
                // Ctrl+B for Split.
                TbQuickFreeCut.Header = Localization.LanguageManager.GetApplicationString("Action.FreeSplit", "Free Split");
                TbQuickFreeCut.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.FreeSplit", "Free Split (B)");
                // The Nest tooltip key "Tooltip.Nesting" does not mirror the "Action.Nest" caption
                // key.
                TbAdvancedNesting.Header = Localization.LanguageManager.GetApplicationString("Action.Nest", "Nest");
                TbAdvancedNesting.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Nesting", "Nesting - Configure and run nesting with multiple options");
                // The Digitizer caption is set here. Its tooltip is assigned in the settings
                // section below.
                TbDigitizerStart.Header = Localization.LanguageManager.GetApplicationString("Action.Digitizer", "Digitizer");

                // View Menu Items
                TbCoverageLabels.Header = Localization.LanguageManager.GetApplicationString("View.CoverageLabels", "Coverage Labels");
                // The View-section captions use a mix of "View." and "Action." prefixes. Tooltips
                // for rulers, grid and snap are assigned in the settings section that follows.
                TbDisplayRulers.Header = Localization.LanguageManager.GetApplicationString("View.DisplayRulers", "Display Rulers");
                TbShowGrid.Header = Localization.LanguageManager.GetApplicationString("Action.ShowGrid", "Show Grid");
                TbSnapGrid.Header = Localization.LanguageManager.GetApplicationString("Action.SnapGrid", "Snap Grid");
                TbSnapGuideline.Header = Localization.LanguageManager.GetApplicationString("Action.SnapGuideline", "Snap Guide");
                TbGuideVertices.Header = Localization.LanguageManager.GetApplicationString("Action.GuideVertices", "Guide Vertices");
                TbShapeVertices.Header = Localization.LanguageManager.GetApplicationString("Action.ShapeVertices", "Shape Vertices");
                // The Add Grid Line dropdown's Header and ToolTip, and its child TbAddGridLine's
                // Header, all look up "Action.AddGridLine" with the same literal.
                TbAddGridLineDropdown.Header = Localization.LanguageManager.GetApplicationString("Action.AddGridLine", "Add Grid Line");
                TbAddGridLineDropdown.ToolTip = Localization.LanguageManager.GetApplicationString("Action.AddGridLine", "Add Grid Line");
                TbAddGridLine.Header = Localization.LanguageManager.GetApplicationString("Action.AddGridLine", "Add Grid Line");
                TbCreateVerticalGuideLine.Header = Localization.LanguageManager.GetApplicationString("Action.CreateVerticalGuideLine", "Add Vertical Guide Line");
                TbCreateHorizontalGuideLine.Header = Localization.LanguageManager.GetApplicationString("Action.CreateHorizontalGuideLine", "Add Horizontal Guide Line");
                TbClearGuidelines.Header = Localization.LanguageManager.GetApplicationString("Action.ClearGuidelines", "Clear Guide Lines");
                TbCreateGuideEntity.Header = Localization.LanguageManager.GetApplicationString("Action.CreateGuideEntity", "Create Guide Entity");
                // TbPurgeGuideEntities is captioned from "Action.ClearGuideEntity". Its ToolTip
                // later uses "Action.PurgeGuideEntities" with "Purge Guide Entities".
                TbPurgeGuideEntities.Header = Localization.LanguageManager.GetApplicationString("Action.ClearGuideEntity", "Clear Guide Entity");
                TbFillEntities.Header = Localization.LanguageManager.GetApplicationString("Action.FillEntities", "Fill Entities");

                // Settings Menu Items
                TbLanguage.Header = Localization.LanguageManager.GetApplicationString("Settings.Language", "Language");
                // The Settings captions come first, and their tooltips follow a few lines later in
                // the same block.
                TbButtonSize.Header = Localization.LanguageManager.GetApplicationString("Settings.ButtonSize", "Button Size");
                TbResetQuickAccessToolbar.Header = Localization.LanguageManager.GetApplicationString("QuickAccess.Toolbar", "Quick Access Toolbar");
                // These two lines call GetMessagesString instead of GetApplicationString. The
                // "UserCustomization." keys are therefore looked up in the messages strings, not
                // the application strings used everywhere else here.
                TbCustomizeKeyboardShortcuts.Header = Localization.LanguageManager.GetMessagesString("UserCustomization.Title", "User Customization");
                TbCustomizeKeyboardShortcuts.ToolTip = Localization.LanguageManager.GetMessagesString("UserCustomization.ButtonTooltip", "Setup User Customization");
                // From here the tooltips for Settings items are interleaved with tooltips for
                // View-section controls such as grid, snap and rulers.
                TbLanguage.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Language", "Change application language");
                TbButtonSize.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ButtonSize", "Change button size");
                TbResetQuickAccessToolbar.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.QuickAccessToolbar", "Customize Quick Access Toolbar");
                TbShowGrid.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ShowGrid", "Show Grid");
                TbSnapGrid.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.SnapGrid", "Snap to Grid");
                TbSnapGuideline.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.SnapGuideline", "Snap to Guidelines");
                TbDisplayRulers.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.DisplayRulers", "Display Rulers");
                // "(H)" and "(V)" are shortcut hints in the literals only.
                TbCreateHorizontalGuideLine.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.CreateHorizontalGuideLine", "Create Horizontal Guide Line (H)");
                TbCreateVerticalGuideLine.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.CreateVerticalGuideLine", "Create Vertical Guide Line (V)");
                TbClearGuidelines.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ClearGuidelines", "Clear Guidelines");
                // This sets the tooltip for the Digitizer button captioned in the tools section
                // above.
                TbDigitizerStart.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Digitizer", "Open Digitizer Control");
                // The button-size preview text is translated inside the same try. If that call
                // throws, Debug Conditions, About and Changelog, the tabs, the ribbon groups and
                // the final tooltip block are all skipped, and control passes to the catch below.
                UpdateButtonSizePreviewTranslations();

                // Settings Menu Items - Additional
                TbDebugConditions.Header = Localization.LanguageManager.GetApplicationString("Action.DebugConditions", "Debug Conditions");

                // About and Changelog
                TbChangelog.Header = Localization.LanguageManager.GetApplicationString("Action.Changelog", "What's New");
                // The About caption is a plain lookup. Only its tooltip gets the title appended
                // below.
                TbAbout.Header = Localization.LanguageManager.GetApplicationString("Action.About", "About");
                TbChangelog.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Changelog", "What's New");
                // The About tooltip is built in two parts: this lookup, then a space and
                // WhiteLabelHelper.TitleText. With the literal "About" and a title "X", the result
                // reads "About X".
                var aboutTooltipStr = Localization.LanguageManager.GetApplicationString("Tooltip.About", "About");
                // C# string concatenation treats a null operand as empty. A null TitleText would
                // therefore yield the looked-up text followed by a trailing space, not an
                // exception.
                TbAbout.ToolTip = aboutTooltipStr + " " + WhiteLabeling.WhiteLabelHelper.TitleText;

                // Ribbon Tabs and Groups - Update headers and tooltips
                if (FindName("FileTab") is Fluent.RibbonTabItem fileTab)
                {
                    // FindName searches the window's name scope. The is-pattern skips the
                    // assignment when no element has that name or it is not a RibbonTabItem. Tabs
                    // are thus optional here, while the direct field accesses above throw if a
                    // field is null.
                    fileTab.Header = Localization.LanguageManager.GetApplicationString("Menu.File", "File");
                }
                if (FindName("DesignTab") is Fluent.RibbonTabItem designTab)
                {
                    // The Design tab follows the same lookup pattern. An absent tab is silently
                    // ignored and the remaining tabs are still processed.
                    designTab.Header = Localization.LanguageManager.GetApplicationString("Menu.Design", "Design");
                }
                if (FindName("ToolsTab") is Fluent.RibbonTabItem toolsTab)
                {
                    // Only the Header is set on tabs. No tab gets a ToolTip in this method.
                    toolsTab.Header = Localization.LanguageManager.GetApplicationString("Menu.Tools", "Tools");
                }
                if (FindName("ViewTab") is Fluent.RibbonTabItem viewTab)
                {
                    // The tab names passed to FindName are fixed strings. Renaming a tab's x:Name
                    // in markup without updating them would skip the translation with no error.
                    viewTab.Header = Localization.LanguageManager.GetApplicationString("Menu.View", "View");
                }
                if (FindName("SettingsTab") is Fluent.RibbonTabItem settingsTab)
                {
                    // The Settings tab uses the "Menu.Settings" key, consistent with the other
                    // "Menu." tab keys.
                    settingsTab.Header = Localization.LanguageManager.GetApplicationString("Menu.Settings", "Settings");
                }
                if (FindName("HelpTab") is Fluent.RibbonTabItem helpTab)
                {
                    // This is the last tab. Group captions are translated right after, before the
                    // remaining tooltips.
                    helpTab.Header = Localization.LanguageManager.GetApplicationString("Menu.Help", "Help");
                }

                // Apply ribbon group translations
                ApplyRibbonGroupTranslations();

                // Select Group - Tooltips
                TbHook.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.EditMode", "Edit Mode (E)");
                // The tooltips in this block run after the ribbon groups are translated, so a
                // failure in that group call leaves all of them unset.
                TbPatternCustomizer.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.CustomizePattern", "Customize Pattern");
                // The Plot tooltips carry Ctrl+P and Ctrl+Shift+P. These are text only, like the
                // other shortcut hints.
                TbPlot.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Plot", "Plot (Ctrl+P)");
                TbPlotSelected.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.PlotSelected", "Plot Selected (Ctrl+Shift+P)");
                TbPointer.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Select", "Select (S)");
                TbAutoRotate.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AutoRotate", "Auto Rotate");
                TbRotate.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Rotate", "Rotate (R)");
                // "Ctrl+Right" and "Ctrl+Left" are hint text for the 90° rotations captioned
                // earlier.
                TbRotate90.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Rotate90Clockwise", "90° Clockwise (Ctrl+Right)");
                TbRotate270.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Rotate90CounterClockwise", "90° Counter-Clockwise (Ctrl+Left)");
                TbAutoRotate2Horz.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.RotateToHorizontal", "Rotate entity H");
                TbResize.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Resize", "Resize");
                TbPreciseScale.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.OffsetTool", "Offset Tool");
                TbToolBarResize.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Stretch", "Stretch");
                TbTapeMeasure.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.TapeMeasure", "Tape Measure");
                // "(Space)" for Move Canvas and "(Ctrl+Space)" for Fit To Screen are separate
                // literals. They are kept in step only by hand.
                TbMoveCanvas.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.MoveCanvas", "Move Canvas (Space)");
                TbArrangeArtwork.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ArrangeArtwork", "Arrange Artwork");
                TbOpenEntity.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.OpenEntity", "Open Entity");
                // Two lookups are joined with "\n", so the tooltip shows two lines, e.g. "Radius
                // Corner (Shift+R)" followed by "Smooth sharp corners with a radius curve". Each
                // part is translated separately.
                TbRadiusCorner.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.RadiusCorner", "Radius Corner (Shift+R)") + "\n" +
                    Localization.LanguageManager.GetApplicationString("RadiusCornerDesc", "Smooth sharp corners with a radius curve");
                // The Wrap tooltip uses the same two-part layout: a title with the "(Shift+W)"
                // hint, a newline, then the unprefixed "WrapEdgeDesc" text.
                TbWrapEdge.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.WrapEdge", "Wrap (Shift+W)") + "\n" +
                    Localization.LanguageManager.GetApplicationString("WrapEdgeDesc", "Select segments to extend; adjacent segments unify into a single tab.");
                // "(Ctrl+J)" appears only in this Close Entity tooltip. The caption above has no
                // shortcut.
                TbCloseEntity.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.CloseEntity", "Close Entity (Ctrl+J)");
                TbCleaver.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AddPoints", "Add Points");
                TbEraser.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.RemovePoints", "Remove Points");
                TbMarkExtendable.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.MarkExtendable", "Mark Extendable");
                TbMarkHood.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.MarkHood", "Mark Hood");
                // The same "Tooltip.MarkPreWrapEdge" key already supplied TbMarkPreWrapEdge's
                // Header. Here only the literal changes, to "Mark PreWrap Edge".
                TbMarkPreWrapEdge.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.MarkPreWrapEdge", "Mark PreWrap Edge");
                TbMarkButtSeam.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.MarkButtSeam", "Mark Butt Seam");
                TbZoomExtends.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.FitToScreen", "Fit To Screen (Ctrl+Space)");
                TbZoomIn.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ZoomToSelectedArea", "Zoom into Selected Area");
                TbCut.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Cut", "Cut (Ctrl+X)");
                TbCopy.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Copy", "Copy (Ctrl+C)");
                TbPaste.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Paste", "Paste (Ctrl+V)");
                TbDelete.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Delete", "Delete (Del)");
                // The align tooltips use "Tooltip." keys distinct from the "Action." keys used for
                // the captions, so captions and tooltips translate separately.
                TbAlignRight.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AlignRight", "Align Right");
                TbAlignHorizontalCenter.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AlignHorizontalCenter", "Align Horizontal Center");
                TbAlignLeft.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AlignLeft", "Align Left");
                TbAlignBottom.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AlignBottom", "Align Bottom");
                TbAlignMiddle.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AlignMiddle", "Align Middle");
                TbAlignTop.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AlignTop", "Align Top");
                TbDistributeVertical.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.DistributeVertical", "Distribute Vertical");
                TbDistributeHorizontal.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.DistributeHorizontal", "Distribute Horizontal");
                TbFlipVert.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.FlipVertically", "Flip Vertically");
                TbFlipHoriz.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.FlipHorizontally", "Flip Horizontally");
                // Mirror and Copy And Arrange hint F11 and Shift+F11.
                TbCopyAndFlipRight.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Mirror", "Mirror (F11)");
                TbCopyAndArrange.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.CopyAndArrange", "Copy And Arrange (Shift+F11)");
                // The conversion tooltips use "(F6)" and "(F5)". Smart Curve's tooltip above uses
                // Shift+F6.
                TbSeg2Curve.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.ConvertToCurve", "Convert to Curve (F6)");
                TbCurve2Seg.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.StraightenSegments", "Straighten Segments (F5)");
                TbDrawText.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.AddText", "Add Text");
                TbPathConstruct.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.DrawPath", "Draw Path");
                TbPathMerge.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.PathMerge", "Path Merge");
                TbDragRect.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.DragRectangle", "Drag Rectangle");
                // TbRoundedRect's tooltip key says "DragRadiusedRectangle", while its caption key
                // is "Action.DrawRoundedRect".
                TbRoundedRect.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.DragRadiusedRectangle", "Drag Radiused Rectangle");
                TbDragEllipse.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.DragEllipse", "Drag Ellipse");
                TbSizedRect.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.SizedRectangle", "Sized Rectangle");
                TbSizedEllipse.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.SizedEllipse", "Sized Ellipse");
                TbDrawInsArrow.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.DrawInstructionalArrow", "Draw Instructional Arrow");
                TbUndo.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Undo", "Undo");
                TbRedo.ToolTip = Localization.LanguageManager.GetApplicationString("Tooltip.Redo", "Redo");
                // The dropdown tooltips look up the child actions' caption keys
                // ("Action.AlignCenter", "Action.DistributeHorizontal") rather than keys of their
                // own.
                TbAlignDropdown.ToolTip = Localization.LanguageManager.GetApplicationString("Action.AlignCenter", "Align Center");
                TbDistributeDropdown.ToolTip = Localization.LanguageManager.GetApplicationString("Action.DistributeHorizontal", "Distribute Horizontal");
                // These reuse the caption keys. The literals add the word "Curve" to tell the
                // tooltip apart from the caption.
                TbCurveSmooth.ToolTip = Localization.LanguageManager.GetApplicationString("Action.Smooth", "Curve Smooth");
                TbCurveSharp.ToolTip = Localization.LanguageManager.GetApplicationString("Action.Sharp", "Curve Sharp");
                TbCurveSymmetric.ToolTip = Localization.LanguageManager.GetApplicationString("Action.Symmetrical", "Curve Symmetric");
                TbNormalize.ToolTip = Localization.LanguageManager.GetApplicationString("Action.Normalize", "Normalize");
                TbWindowVisorCutDown.ToolTip = Localization.LanguageManager.GetApplicationString("Action.VisorCutDown", "Visor Cut Down");
                TbBisectEntity.ToolTip = Localization.LanguageManager.GetApplicationString("Action.BisectEntity", "Bisect Entity");
                // Coverage Labels' tooltip uses the same "View.CoverageLabels" key and literal as
                // its caption.
                TbCoverageLabels.ToolTip = Localization.LanguageManager.GetApplicationString("View.CoverageLabels", "Coverage Labels");
                TbGuideVertices.ToolTip = Localization.LanguageManager.GetApplicationString("Action.GuideVertices", "Guide Vertices");
                TbShapeVertices.ToolTip = Localization.LanguageManager.GetApplicationString("Action.ShapeVertices", "Shape Vertices");
                TbAddGridLine.ToolTip = Localization.LanguageManager.GetApplicationString("Action.AddGridLine", "Add Grid Line");
                TbCreateGuideEntity.ToolTip = Localization.LanguageManager.GetApplicationString("Action.CreateGuideEntity", "Create Guide Entity");
                // The tooltip key "Action.PurgeGuideEntities" differs from the
                // "Action.ClearGuideEntity" key that supplied the Header.
                TbPurgeGuideEntities.ToolTip = Localization.LanguageManager.GetApplicationString("Action.PurgeGuideEntities", "Purge Guide Entities");
                TbFillEntities.ToolTip = Localization.LanguageManager.GetApplicationString("Action.FillEntities", "Fill Entities");
                // Debug Conditions is the last assignment. Reaching it means the whole pass
                // completed without an exception.
                TbDebugConditions.ToolTip = Localization.LanguageManager.GetApplicationString("Action.DebugConditions", "Debug Conditions");
            }
            catch (Exception excp)
            {
                // Any exception from a lookup, an assignment or either helper call lands here and
                // goes to TrackException with a null second argument and the method name as a tag.
                // Unless TrackException throws, the method returns normally, and the controls keep
                // a mix of new and earlier text.
                TrackException(excp, null, "ApplyToolbarTranslations");
            }
        }
    }
}
