// Stand-in for Office's core type library (office.dll, Microsoft.Office.Core): the ribbon interfaces
// an add-in implements (IRibbonExtensibility) and the ones the host hands to its callbacks.
namespace Microsoft.Office.Core
{
    /// <summary>Implemented by the add-in; the host asks it for the ribbon XML of a ribbon id.</summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>Handed by the host to the onLoad callback; Invalidate makes it ask every callback again.</summary>
    public interface IRibbonUI
    {
        void Invalidate();
    }

    /// <summary>The control a callback is called for: its id and tag as the ribbon XML gives them.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        string Tag { get; }
    }
}
