using DAP.Helper;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Refit;

using ZALRERIO.Api.DAPClient;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.DAPResponses;

namespace DAP.Services;

/// <summary>
/// Service for managing screen capture protection based on API policy.
/// Checks with the server whether screen sharing is allowed and applies
/// the appropriate protection policy to the application window.
/// </summary>
public class ScreenCaptureManager : IScreenCaptureManager
{
	private readonly ILogger<ScreenCaptureManager> _logger;
	private readonly IServiceProvider _serviceProvider;
	private bool _isScreenCaptureAllowed;
	private bool _isInitialized;

	/// <summary>
	/// Gets a value indicating whether screen capture is allowed.
	/// Returns false until CheckScreenCaptureAllowedAsync() has been successfully called.
	/// </summary>
	public bool IsScreenCaptureAllowed => _isScreenCaptureAllowed;

	/// <summary>
	/// Initializes a new instance of the <see cref="ScreenCaptureManager"/> class.
	/// </summary>
	/// <param name="logger">Logger for diagnostics.</param>
	/// <param name="serviceProvider">Service provider for resolving dependencies.</param>
	public ScreenCaptureManager(ILogger<ScreenCaptureManager> logger, IServiceProvider serviceProvider)
	{
		_logger = logger;
		_serviceProvider = serviceProvider;
	}

	/// <summary>
	/// Checks with the backend API to determine if screen sharing is allowed for this installation.
	/// </summary>
	/// <returns>True if screen sharing is allowed, false otherwise.</returns>
	public async Task<bool> CheckScreenCaptureAllowedAsync()
	{
		// Every path below sets _isInitialized, so after any check attempt, failed or not, the
		// window is protected unless the server explicitly allowed capture.
		try
		{
			_logger.LogInformation("Checking screen capture permission...");

			// Get the DAP client API from DI
			var dapClientApi = _serviceProvider.GetService<IDAPClientApi>();
			// The API client is resolved on each call; if it is not registered, capture is denied
			// rather than throwing.
			if (dapClientApi == null)
			{
				_logger.LogWarning("IDAPClientApi service not available. Defaulting to protection enabled.");
				_isScreenCaptureAllowed = false;
				_isInitialized = true;
				return false;
			}

			try
			{
				// Call the CanScreenCap endpoint
				var response = await dapClientApi.CanScreenCapAsync();

				// A missing response, Content or Response is treated the same as a refusal, not as
				// an error.
				if (response?.Content?.Response != null)
				{
					bool allowed = response.Content.Response.Allowed;
					_isScreenCaptureAllowed = allowed;
					_isInitialized = true;
					_logger.LogInformation("Screen capture check result: Allowed = {Allowed}", allowed);
					return allowed;
				}
				else
				{
					_logger.LogWarning("Invalid API response for screen capture check. Defaulting to protection enabled.");
					_isScreenCaptureAllowed = false;
					_isInitialized = true;
					return false;
				}
			}
			catch (ApiException apiEx)
			{
				// API returned an error status
				_logger.LogError(apiEx, "Screen capture API call failed with status {StatusCode}", apiEx.StatusCode);
				_isScreenCaptureAllowed = false;
				_isInitialized = true;
				return false;
			}
			catch (TaskCanceledException)
			{
				// API call timed out
				_logger.LogWarning("Screen capture API call timed out. Defaulting to protection enabled.");
				_isScreenCaptureAllowed = false;
				_isInitialized = true;
				return false;
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Failed to check screen capture permission");
			_isScreenCaptureAllowed = false;
			_isInitialized = true;
			return false;
		}
	}

	/// <summary>
	/// Applies the protection policy to the specified window.
	/// If screen capture is allowed, removes protection.
	/// If screen capture is not allowed, applies protection.
	/// </summary>
	/// <param name="windowHandle">The window handle to apply the policy to.</param>
	/// <returns>True if the policy was successfully applied, false otherwise.</returns>
	public bool ApplyProtectionPolicy(nint windowHandle)
	{
		// The handle is checked before initialization, so a zero handle returns false even when no
		// check has run.
		if (windowHandle == IntPtr.Zero)
		{
			_logger.LogWarning("Cannot apply protection policy to null window handle");
			return false;
		}

		// Until a check has run, the window is left untouched and this reports success, so a
		// caller must await CheckScreenCaptureAllowedAsync first to get any protection.
		if (!_isInitialized)
		{
			_logger.LogDebug("Screen capture manager not initialized. Screen sharing allowed by default.");
			return true;
		}

		// Allowed removes protection, so reapplying after a later check that returns true undoes
		// protection set by an earlier refusal.
		if (_isScreenCaptureAllowed)
		{
			_logger.LogDebug("Screen capture is allowed. Removing protection from window handle {WindowHandle}", windowHandle);
			return CaptureProtection.RemoveProtection(windowHandle);
		}
		else
		{
			_logger.LogDebug("Screen capture is not allowed. Applying protection to window handle {WindowHandle}", windowHandle);
			return CaptureProtection.ApplyProtection(windowHandle);
		}
	}
}
