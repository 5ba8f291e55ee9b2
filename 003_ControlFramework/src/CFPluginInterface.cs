/*
 * Hands the plugin the framework's directories, the path of ControlFramework.exe in the base
 * directory and the control interface, reading each value from the CFSystem singleton at every
 * access.
 */
namespace ControlFramework
{
    internal class CFPluginInterface : ICFPluginInterface
    {
        public string BaseDirectory
        {
            get { return CFSystem.TheSystem.BaseDirectory; }
        }

        public string LogDirectory
        {
            get { return CFSystem.TheSystem.LogDirectory; }
        }

        public string ApplicationFile
        {
            get { return CFSystem.TheSystem.BaseDirectory + "\\ControlFramework.exe"; }
        }

        public ICFControlInterface ControlInterface 
        {
            get { return CFSystem.TheSystem.ControlInterface; }
        }
    }
}
