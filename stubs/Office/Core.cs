// Stand-in for the ribbon interfaces of the Office interop assembly `office` (Microsoft.Office.Core).
namespace Microsoft.Office.Core
{
    /// <summary>
    /// Implemented by an add-in's ribbon: Office reads its XML, then calls back the methods it names.
    /// </summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>
    /// Handed to the ribbon's onLoad callback: Invalidate makes Office read every label and visibility again.
    /// </summary>
    public interface IRibbonUI
    {
        void Invalidate();
    }

    /// <summary>
    /// The control whose callback Office calls.
    /// </summary>
    public interface IRibbonControl
    {
        string Id { get; }
    }
}
