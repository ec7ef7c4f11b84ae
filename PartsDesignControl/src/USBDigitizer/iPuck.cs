/*
 * Contract for turning a raw USB report from a digitizer puck into event arguments, with a flag to
 * invert.
 */
namespace PartsDesignControl.USBDigitizer
{
/// <summary>
/// SixteenButton takes the implicit value 1.
/// </summary>
public enum MouseType {FourButton = 0, SixteenButton}

public interface iPuck
{
	USBReadEventArgs DecodeRawData(byte [] report, bool invert);
}
}
