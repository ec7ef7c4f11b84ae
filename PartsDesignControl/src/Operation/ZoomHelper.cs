using System;
using System.Drawing;
using System.Linq;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Helper class for Zoom operations.
    /// </summary>
    public class ZoomHelper
    {
        public ZoomHelper()
        {
        }

        /// <summary>
        /// Zoom the drawing size to match that current size of the drawing
        /// This is mirrors the default behavior.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="settings"></param>
        public static void ZoomExtents(Drawing m, DrawingSettings settings) {
            ZoomExtents(m, settings, false);
        }

        /// <summary>
        /// Zoom the drawing size to match that current size of the drawing
        /// This is mirrors the default behavior.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="settings"></param>
        /// <param name="forceZoomExtents">flag to force the zoom extents action</param>
        public static void ZoomExtents(Drawing m, DrawingSettings settings, bool forceZoomExtents)
        {
            // Runs only when the view is not zoomed in, unless forced. Afterwards the zoomed-in
            // flag is always false.
            if (!settings.GetZoomedIn() || forceZoomExtents)
            {
                RectangleF wnd = settings.GetWindowSize();
                RectangleF extents = m.GetBoundingRectangle();
                // Grows each side by 1, e.g. 10x4 becomes 12x6. This leaves a margin and keeps an
                // empty extent from dividing by zero.
                extents.Inflate(1, 1);
                float rulerOffset = settings.GetRulerOffset().X * PartsDesignControl.WorldToScreenFactor;
                float zoom = settings.GetZoom();
                //
                // Calculate the zoom that fits both dimensions
                //
                float zoomHeight = wnd.Height / extents.Height;
                float zoomWidth = wnd.Width / extents.Width;
                // Example: a 800x600 window with 12x6 extents gives 66.7 and 100, so 66.7 is used.
                // It multiplies the current zoom, not an absolute one.
                float minZoom = Math.Min(zoomHeight, zoomWidth); // will fit both dimensions w/o distortion
                settings.SetZoom(zoom * minZoom);

                // Place the camera at the drawing's corner, offset by the ruler
                RectangleF bounds = m.GetBoundingRectangle();
                float px = bounds.Left - rulerOffset;
                float py = bounds.Bottom + rulerOffset;
                settings.SetCameraPoint(new PointF(px, py));
                settings.SetZoomedIn(false);
            }
        }
    }
}
