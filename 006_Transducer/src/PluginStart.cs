/*
 * Start-up entry for the control framework: InitPlugin passes the framework's plugin interface to
 * SSTSystem.InitSystem, and the plugin control property, cleanup and finish check all forward to
 * SSTSystem.TheSystem.
 */
using ControlFramework;
using ErrorCollector;
namespace Transducer
{
    public class PluginStart : ICFPluginStarter
    {
        public CFPluginControl GetPluginControl
        {
            get
            {
                return SSTSystem.TheSystem.PluginControl;
            }
        }

        /// <summary>
        /// Erstkonfiguration des Plugins
        /// </summary>
        public void InitPlugin(ICFPluginInterface PluginInterface)
        {
            SSTSystem.InitSystem(PluginInterface);
        }

        /// <summary>
        /// Bereinigt das Plugin
        /// </summary>
        public void CleanupPlugin()
        {
            SSTSystem.TheSystem.CleanupPlugin();
        }

        public bool CheckFinish()
        {
            return SSTSystem.TheSystem.CheckFinish();
        }
    }
}
