namespace DAP_WPF.Services;

/// <summary>
/// A request the web page sends to <see cref="DAPNextBridge"/> as JSON.
/// </summary>
public interface IBridgeRequest
{
}
