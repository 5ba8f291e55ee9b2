namespace ControlFramework
{
    /// <summary>
    /// The interface of the plugin starter
    /// </summary>
    public interface ICFPluginStarter
    {
        /// <summary>
        /// returns the main control of the plugin
        /// </summary>
        CFPluginControl GetPluginControl
        {
            get;
            
        }

        /// <summary>
        /// start the plugin
        /// </summary>
        void InitPlugin(ICFPluginInterface PluginInterface);

        /// <summary>
        /// Removes the plugin
        /// </summary>
        void CleanupPlugin();

        /// <summary>
        /// Checks if finish is ok or not
        /// </summary>
        bool CheckFinish();
    }
}
