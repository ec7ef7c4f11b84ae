using System;
using System.Threading.Tasks;

namespace DAP.Services
{
    /// <summary>
    /// Interface for screen capture detection and protection management
    /// </summary>
    public interface IScreenCaptureManager
    {
        /// <summary>
        /// Check if screen capture is currently allowed/detected
        /// </summary>
        bool IsScreenCaptureAllowed { get; }

        /// <summary>
        /// Check for active screen capture sessions on startup
        /// </summary>
        /// <returns>True if screen capture is currently active/allowed</returns>
        Task<bool> CheckScreenCaptureAllowedAsync();

        /// <summary>
        /// Apply or remove screen capture protection based on current detection state
        /// </summary>
        /// <param name="windowHandle">Handle of the window to protect</param>
        /// <returns>True if protection state changed and application updated</returns>
        bool ApplyProtectionPolicy(IntPtr windowHandle);
    }
}
