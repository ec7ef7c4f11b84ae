using System;
using System.Drawing;
using PartsDesignControl;
using PartsDesignControl.Localization;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Serializable DTO for persisting rounded rectangle settings.
    /// </summary>
    public class RoundedRectangleSettingsData
    {
        /// <summary>
        /// This is a fraction from 0 to 0.5 (0.15 means 15%), not a 0 to 50 number. The inch value
        /// is stored in inches whatever the display mode.
        /// </summary>
        public float CornerRadiusPercent { get; set; }
        public float CornerRadiusInches { get; set; }
        public RadiusModeType RadiusMode { get; set; }
        public bool RadiusEdgesEnabled { get; set; }
    }

    /// <summary>
    /// Session-level settings for the rounded rectangle draw tool.
    /// Supports both Percent and Fixed inch radius modes.
    /// Keeps its own session dimensions independent from Text Settings.
    /// </summary>
    public static class RoundedRectangleSettings
    {
        #region Event

        /// <summary>
        /// Event raised when any rounded rectangle setting changes.
        /// </summary>
        public static event EventHandler SettingsChanged;

        /// <summary>
        /// Silent while LoadSettingsData is restoring values.
        /// </summary>
        private static void NotifySettingsChanged()
        {
            if (!sSuppressChangeNotification)
            {
                // A static event with a null sender; handlers stay attached for the life of the
                // process unless removed.
                SettingsChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets a snapshot of current settings for serialization.
        /// </summary>
        public static RoundedRectangleSettingsData GetSettingsData()
        {
            return new RoundedRectangleSettingsData
            {
                CornerRadiusPercent = sSessionCornerRadiusPercent,
                CornerRadiusInches = sSessionCornerRadiusInches,
                RadiusMode = sSessionRadiusMode,
                RadiusEdgesEnabled = sSessionRadiusEdgesEnabled
            };
        }

        /// <summary>
        /// Loads settings from a serialized object without raising SettingsChanged.
        /// </summary>
        public static void LoadSettingsData(RoundedRectangleSettingsData data)
        {
            // Null data leaves every current session value unchanged.
            if (data == null) return;
            // try/finally ensures an exception during loading cannot leave notifications switched
            // off.
            sSuppressChangeNotification = true;
            try
            {
                // Clamps stored values into range, so 0.8 becomes 0.5 and -1 becomes 0. The inch
                // value is capped at 10.
                sSessionCornerRadiusPercent = Math.Max(0f, Math.Min(0.5f, data.CornerRadiusPercent));
                sSessionCornerRadiusInches = Math.Max(0f, Math.Min(MAX_CORNER_RADIUS_INCHES, data.CornerRadiusInches));
                sSessionRadiusMode = data.RadiusMode;
                sSessionRadiusEdgesEnabled = data.RadiusEdgesEnabled;
                sSessionModeInitialized = true;
            }
            finally
            {
                sSuppressChangeNotification = false;
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Percent constants are fractions of the shorter rectangle side. The maximum, 0.5, makes
        /// the radius half that side.
        /// </summary>
        public const float DEFAULT_CORNER_RADIUS_PERCENT = 0.15f;
        public const float MIN_CORNER_RADIUS_PERCENT = 0f;
        public const float MAX_CORNER_RADIUS_PERCENT = 0.5f;
        public const float CORNER_RADIUS_STEP = 0.01f;
        public const float DEFAULT_CORNER_RADIUS_INCHES = 0.25f;
        public const float MIN_CORNER_RADIUS_INCHES = 0f;
        public const float MAX_CORNER_RADIUS_INCHES = 10f;
        public const float CORNER_RADIUS_INCHES_STEP = 0.05f;
        public const float CORNER_RADIUS_MM_STEP = 1.0f;
        public const float CORNER_RADIUS_CM_STEP = 0.1f;
        /// <summary>
        /// Bezier handle length as a fraction of the radius. For example, radius 2 gives a handle
        /// length of 1.1046.
        /// </summary>
        public const float KAPPA = 0.5523f;

        #endregion

        #region History

        private static bool sSuppressChangeNotification = false;

        #endregion

        #region Session State — Tool radius

        // Independent session state; not tied to text session dims
        private static float sSessionCornerRadiusPercent = DEFAULT_CORNER_RADIUS_PERCENT;
        private static float sSessionCornerRadiusInches = DEFAULT_CORNER_RADIUS_INCHES;

        #endregion

        #region Session State — Mode

        // Session-level, independent from Text Settings
        private static RadiusModeType sSessionRadiusMode = RadiusModeType.Percent;
        /// <summary>
        /// This toggle only picks which fixed mode is used and the cycling order; the stored radius
        /// is always in inches.
        /// </summary>
        private static bool sSessionUseMetricUnits = false;  // False = imperial toggle
        private static bool sSessionModeInitialized = false;

        #endregion

        #region Session State — Edge rounding persistence

        private static bool sSessionRadiusEdgesEnabled = false;

        #endregion


        /// <summary>
        /// Session radius mode for the tool (Percent, Millimeters, Centimeters, or Inches).
        /// </summary>
        public static RadiusModeType SessionRadiusMode
        {
            get
            {
                return sSessionRadiusMode;
            }
            set
            {
                if (sSessionRadiusMode != value)
                {
                    sSessionRadiusMode = value;
                    sSessionModeInitialized = true;
                    NotifySettingsChanged();
                }
            }
        }

        /// <summary>
        /// Session flag mirroring SessionRadiusMode == Percent.
        /// </summary>
        public static bool SessionRadiusModeIsPercent
        {
            get
            {
                return sSessionRadiusMode == RadiusModeType.Percent;
            }
            // Unlike SessionRadiusMode, this setter never raises SettingsChanged.
            set
            {
                if (value)
                {
                    // Switch to Percent
                    sSessionRadiusMode = RadiusModeType.Percent;
                }
                else
                {
                    // Switch to Fixed Units, respecting unit toggle
                    sSessionRadiusMode = sSessionUseMetricUnits
                        ? RadiusModeType.Centimeters
                        : RadiusModeType.Inches;
                }
                sSessionModeInitialized = true;
            }
        }

        /// <summary>
        /// Session metric/imperial unit toggle.
        /// True = metric (mm/cm), False = imperial (in).
        /// </summary>
        public static bool SessionUseMetricUnits
        {
            get
            {
                return sSessionUseMetricUnits;
            }
            // Changes no mode and raises no event. Inches stays selected after switching to metric
            // until the mode is cycled.
            set
            {
                sSessionUseMetricUnits = value;
            }
        }

        /// <summary>
        /// Session flag for rounding the edges created from this rectangle.
        /// </summary>
        public static bool SessionRadiusEdgesEnabled
        {
            get { return sSessionRadiusEdgesEnabled; }
            set
            {
                if (sSessionRadiusEdgesEnabled != value)
                {
                    sSessionRadiusEdgesEnabled = value;
                    NotifySettingsChanged();
                }
            }
        }

        /// <summary>
        /// Returns the current unit abbreviation ("%" for Percent, unit name for Fixed).
        /// </summary>
        public static string UnitLabel
        {
            get
            {
                switch (sSessionRadiusMode)
                {
                    case RadiusModeType.Millimeters: return "mm";
                    case RadiusModeType.Centimeters: return "cm";
                    case RadiusModeType.Inches: return "in";
                    // Percent and any mode not listed show "%".
                    default: return "%";
                }
            }
        }

        /// <summary>
        /// Returns the list of available modes for cycling, respecting the metric/imperial session toggle.
        /// </summary>
        public static string[] GetAvailableModeLabels()
        {
            if (sSessionUseMetricUnits)
            {
                // Must stay in the same order as CycleToNextMode.
                return new string[] { "%", "mm", "cm" };
            }
            else
            {
                return new string[] { "%", "in" };
            }
        }

        /// <summary>
        /// Advances to the next mode in the session-filtered mode list.
        /// </summary>
        public static void CycleToNextMode()
        {
            RadiusModeType oldMode = sSessionRadiusMode;

            if (sSessionUseMetricUnits)
            {
                // Metric mode: Percent → Millimeters → Centimeters → Percent
                switch (sSessionRadiusMode)
                {
                    case RadiusModeType.Percent:
                        sSessionRadiusMode = RadiusModeType.Millimeters;
                        break;
                    case RadiusModeType.Millimeters:
                        sSessionRadiusMode = RadiusModeType.Centimeters;
                        break;
                    // Inches also lands here, so after switching the toggle to metric, the step
                    // after Inches is Percent.
                    default:
                        sSessionRadiusMode = RadiusModeType.Percent;
                        break;
                }
            }
            else
            {
                // Imperial mode: Percent → Inches → Percent
                switch (sSessionRadiusMode)
                {
                    case RadiusModeType.Percent:
                        sSessionRadiusMode = RadiusModeType.Inches;
                        break;
                    default:
                        sSessionRadiusMode = RadiusModeType.Percent;
                        break;
                }
            }

            // Marked initialized even when the mode did not change. The event fires only on an
            // actual change.
            sSessionModeInitialized = true;
            if (oldMode != sSessionRadiusMode)
            {
                NotifySettingsChanged();
            }
        }

        /// <summary>
        /// Steps backwards to the previous mode in the session-filtered mode list.
        /// </summary>
        public static void CycleToPreviousMode()
        {
            RadiusModeType oldMode = sSessionRadiusMode;

            if (sSessionUseMetricUnits)
            {
                // Metric mode (reverse): Percent → Centimeters → Millimeters → Percent
                switch (sSessionRadiusMode)
                {
                    case RadiusModeType.Percent:
                        sSessionRadiusMode = RadiusModeType.Centimeters;
                        break;
                    case RadiusModeType.Millimeters:
                        sSessionRadiusMode = RadiusModeType.Percent;
                        break;
                    // Centimeters and Inches both land here, so going back from Inches with the
                    // toggle on metric gives Millimeters.
                    default:
                        sSessionRadiusMode = RadiusModeType.Millimeters;
                        break;
                }
            }
            else
            {
                // Imperial mode (reverse): Percent → Inches → Percent
                switch (sSessionRadiusMode)
                {
                    case RadiusModeType.Percent:
                        sSessionRadiusMode = RadiusModeType.Inches;
                        break;
                    default:
                        sSessionRadiusMode = RadiusModeType.Percent;
                        break;
                }
            }

            sSessionModeInitialized = true;
            if (oldMode != sSessionRadiusMode)
            {
                NotifySettingsChanged();
            }
        }

        /// <summary>
        /// Converts the internal inch value to the display value in the current unit.
        /// </summary>
        public static float ToDisplayUnits(float inches)
        {
            switch (sSessionRadiusMode)
            {
                // 1 in = 25.4 mm = 2.54 cm. For example, 0.25 in shows as 6.35 mm or 0.635 cm.
                case RadiusModeType.Millimeters: return inches * 25.4f;
                case RadiusModeType.Centimeters: return inches * 2.54f;
                case RadiusModeType.Inches: return inches;
                case RadiusModeType.Percent: return inches; // not used in Percent mode
                default: return inches;
            }
        }

        /// <summary>
        /// Converts a display-units value back to internal inches.
        /// </summary>
        public static float FromDisplayUnits(float displayValue)
        {
            switch (sSessionRadiusMode)
            {
                // Inverse of ToDisplayUnits. For example, 10 mm is stored as 0.3937 in. A round
                // trip may differ in the last float digits.
                case RadiusModeType.Millimeters: return displayValue / 25.4f;
                case RadiusModeType.Centimeters: return displayValue / 2.54f;
                case RadiusModeType.Inches: return displayValue;
                case RadiusModeType.Percent: return displayValue; // not used in Percent mode
                default: return displayValue;
            }
        }

        /// <summary>
        /// Gets the step size for arrow key adjustments in the current mode.
        /// </summary>
        /// <param name="largeStep">If true, returns large step (5 mm, 0.5 cm, 0.25 in, 5%)</param>
        public static float GetStepSize(bool largeStep)
        {
            // Steps are in the current display unit. In Percent mode the large step reuses 0.05,
            // meaning 5%, and the small step 0.01 means 1%.
            switch (sSessionRadiusMode)
            {
                case RadiusModeType.Millimeters:
                    return largeStep ? 5.0f : CORNER_RADIUS_MM_STEP;
                case RadiusModeType.Centimeters:
                    return largeStep ? 0.5f : CORNER_RADIUS_CM_STEP;
                case RadiusModeType.Inches:
                    return largeStep ? 0.25f : CORNER_RADIUS_INCHES_STEP;
                case RadiusModeType.Percent:
                default:
                    return largeStep ? CORNER_RADIUS_INCHES_STEP : CORNER_RADIUS_STEP;
            }
        }

        /// <summary>
        /// The session corner radius for percent mode (0-50%).
        /// </summary>
        public static float SessionCornerRadiusPercent
        {
            get
            {
                return sSessionCornerRadiusPercent;
            }
            set
            {
                float oldValue = sSessionCornerRadiusPercent;
                // Clamped to 0 to 0.5, so 0.7 becomes 0.5. A change smaller than 0.0001 is ignored
                // and raises no event.
                float newValue = Math.Max(MIN_CORNER_RADIUS_PERCENT,
                                         Math.Min(MAX_CORNER_RADIUS_PERCENT, value));
                if (Math.Abs(oldValue - newValue) > 0.0001f)
                {
                    sSessionCornerRadiusPercent = newValue;
                    NotifySettingsChanged();
                }
            }
        }

        /// <summary>
        /// The session corner radius for fixed mode (0-MAX inches).
        /// </summary>
        public static float SessionCornerRadiusInches
        {
            get
            {
                return sSessionCornerRadiusInches;
            }
            set
            {
                float oldValue = sSessionCornerRadiusInches;
                // Clamped to 0 to 10 inches. A change smaller than 0.0001 is ignored and raises no
                // event.
                float newValue = Math.Max(MIN_CORNER_RADIUS_INCHES,
                                         Math.Min(MAX_CORNER_RADIUS_INCHES, value));
                if (Math.Abs(oldValue - newValue) > 0.0001f)
                {
                    sSessionCornerRadiusInches = newValue;
                    NotifySettingsChanged();
                }
            }
        }

        /// <summary>
        /// Calculates the actual corner radius in inches for a rectangle with given dimensions.
        /// For Percent mode: uses min dimension clamp 0-50%.
        /// For Inch mode: waterproof clamp to min dimension / 2.
        /// </summary>
        /// <param name="rectWidth">Width of the rectangle in inches</param>
        /// <param name="rectHeight">Height of the rectangle in inches</param>
        public static float CalculateCornerRadius(float rectWidth, float rectHeight)
        {
            // Math.Abs makes a rectangle dragged up or left, with negative size, get the same
            // radius.
            float minDimension = Math.Min(Math.Abs(rectWidth), Math.Abs(rectHeight));
            float halfMinDimension = minDimension / 2f;

            if (sSessionRadiusMode == RadiusModeType.Percent)
            {
                // Example: a 4 by 2 rectangle at 15% gives min(0.3, 1) = 0.3.
                return Math.Min(minDimension * sSessionCornerRadiusPercent, halfMinDimension);
            }
            else
            {
                // Example: 0.25 in on a 0.4 by 3 rectangle gives min(0.25, 0.2) = 0.2.
                return Math.Min(sSessionCornerRadiusInches, halfMinDimension);
            }
        }

        /// <summary>
        /// Gets the effective percent of the calculated radius relative to the minimum dimension.
        /// Used to determine the shape name in fixed mode.
        /// </summary>
        public static float GetEffectivePercent(float rectWidth, float rectHeight)
        {
            // Percent mode returns the stored fraction without looking at the rectangle size.
            if (sSessionRadiusMode == RadiusModeType.Percent)
            {
                return sSessionCornerRadiusPercent;
            }

            float minDimension = Math.Min(Math.Abs(rectWidth), Math.Abs(rectHeight));
            // Zero or negative size yields 0, which is named "Rectangle".
            if (minDimension <= 0f)
            {
                return 0f;
            }

            // Uses the unclamped inch radius, then caps the ratio at 0.5. For example, 0.25 in on
            // a 0.4 in short side gives 0.625, capped to 0.5, which is named Ellipse.
            float effectiveRadius = sSessionCornerRadiusInches;
            float percent = effectiveRadius / minDimension;
            return Math.Min(MAX_CORNER_RADIUS_PERCENT, Math.Max(MIN_CORNER_RADIUS_PERCENT, percent));
        }

        /// <summary>
        /// Determines the shape name based on actual rectangle dimensions and radius.
        /// </summary>
        public static string GetShapeName(float rectWidth, float rectHeight)
        {
            float effectivePercent = GetEffectivePercent(rectWidth, rectHeight);
            // Truncates rather than rounds: 0.499 becomes 49, named Rounded Rectangle, and 0.009
            // becomes 0, named Rectangle.
            return GetLocalizedShapeName((int)(effectivePercent * 100f));
        }

        /// <summary>
        /// Determines the shape name based on corner radius percentage (used by clear command).
        /// </summary>
        public static string GetShapeName(float cornerRadiusPercent)
        {
            return GetLocalizedShapeName((int)(cornerRadiusPercent * 100));
        }

        private static string GetLocalizedShapeName(int percentDisplay)
        {
            if (percentDisplay == 0)
            {
                return PdcLanguageManager.GetMessagesString("RoundedRect.Shape.Rectangle", "Rectangle");
            }
            if (percentDisplay >= 50)
            {
                return PdcLanguageManager.GetMessagesString("RoundedRect.Shape.Ellipse", "Ellipse");
            }
            return PdcLanguageManager.GetMessagesString("RoundedRect.Shape.RoundedRectangle", "Rounded Rectangle");
        }

        /// <summary>
        /// Gets the display string for current radius in selected unit.
        /// </summary>
        public static string GetRadiusDisplayString()
        {
            if (sSessionRadiusMode == RadiusModeType.Percent)
            {
                // Truncates: 0.155 shows as "15%".
                int percentDisplay = (int)(sSessionCornerRadiusPercent * 100);
                return $"{percentDisplay}%";
            }
            else
            {
                float displayValue = ToDisplayUnits(sSessionCornerRadiusInches);
                // "0.##" shows up to two decimals with no trailing zeros, so 0.25 shows as "0.25
                // in" and 0.635 cm shows as "0.64 cm".
                return $"{displayValue:0.##} {UnitLabel}";
            }
        }

        /// <summary>
        /// Gets the mode name for the NEXT mode in the current toggle-filtered cycle.
        /// </summary>
        public static string GetNextModeLabel()
        {
            // Must match the transitions in CycleToNextMode. The labels are the same strings
            // UnitLabel returns.
            if (sSessionUseMetricUnits)
            {
                // Metric: what comes after current mode?
                switch (sSessionRadiusMode)
                {
                    case RadiusModeType.Percent:
                        return "mm"; // Next is Millimeters
                    case RadiusModeType.Millimeters:
                        return "cm"; // Next is Centimeters
                    default:
                        return "%"; // Next is Percent
                }
            }
            else
            {
                // Imperial: what comes after current mode?
                switch (sSessionRadiusMode)
                {
                    case RadiusModeType.Percent:
                        return "in"; // Next is Inches
                    default:
                        return "%"; // Next is Percent
                }
            }
        }
    }
}
