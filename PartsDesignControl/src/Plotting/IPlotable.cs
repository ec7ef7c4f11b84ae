/*
 * Contract for objects that can give a text summary and plot themselves.
 */
namespace PartsDesignControl.Plotting;

public interface IPlotable
{
    string GetSummary();
    void Plot();
}
