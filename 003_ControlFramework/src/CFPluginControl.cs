using BasicControls;

namespace ControlFramework
{
    /// <summary>
    /// Just an empty package for the UserControls in Plugins
    /// </summary>
    public class CFPluginControl : BCBasicUserControl
    {
    }
}
