namespace ControlFramework
{
    /// <summary>
    /// Paths and host services for a plugin; all paths are absolute and based on the host's working
    /// directory.
    /// </summary>
    public interface ICFPluginInterface
    {
        /// <summary>
        /// Returns the base directory
        /// </summary>
        string BaseDirectory
        {
            get;
        }

        /// <summary>
        /// Returns the log directory
        /// </summary>
        string LogDirectory
        {
            get;
        }

        /// <summary>
        /// Returns the Application file, i.e. ControlFramework.exe
        /// </summary>
        string ApplicationFile
        {
            get;
        }

        /// <summary>
        /// Control interface for plugin interchange
        /// </summary>
        ICFControlInterface ControlInterface
        {
            get;
        }
    }
}
