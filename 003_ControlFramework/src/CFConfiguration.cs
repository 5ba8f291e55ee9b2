using System.Collections.Generic;
using BasicData;

namespace ControlFramework
{
    /// <summary>
    /// Root element of CFConfiguration.xml; "CF_Plugins" holds the "CF_Plugin" entries, of which
    /// the host uses only the first.
    /// </summary>
    [BDObject("CF_Configuration", BDObjectType.Root)]
    public class CFConfiguration : BDNode
    {
        [BDChildCollection ("CF_Plugins", typeof(CFConfigurationPlugin))]
        private List<CFConfigurationPlugin> m_Plugins;

        public List<CFConfigurationPlugin> Plugins
        {
            get { return m_Plugins; }
        }

        /// <summary>
        /// Encodes all BDNode objects. This is required for working with interfaces
        /// and must be in all classes that are expected to change.
        /// </summary>
        public static void InitXML()
        {
            BDNodeManager.NodeManager.AddObjectType(typeof(CFConfiguration));
            BDNodeManager.NodeManager.AddObjectType(typeof(CFConfigurationPlugin));
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public CFConfiguration()
        {
            // Both constructors create the list so Plugins is empty, never null, when the file has
            // no plugin entries.
            m_Plugins = new List<CFConfigurationPlugin>();
        }

        /// <summary>
        /// Specialized constructor
        /// </summary>
        public CFConfiguration(BDXMLManager XMLManager) : base(XMLManager)
        {
            m_Plugins = new List<CFConfigurationPlugin>();
        }
        
  
    }

    /// <summary>
    /// One plugin: the DLL file, relative to the base directory, and the namespace of its
    /// PluginStart type.
    /// </summary>
    [BDObject("CF_Plugin", BDObjectType.Node)]
    public class CFConfigurationPlugin : BDNode
    {
        [BDAttribute("DLLName")]
        private string m_DLLName;

        [BDAttribute("PluginName")]
        private string m_PluginName;

        public string DLLName
        {
            get { return m_DLLName; }
        }

        public string PluginName
        {
            get { return m_PluginName; }
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public CFConfigurationPlugin()
        {

        }

        /// <summary>
        /// Specialized constructor
        /// </summary>
        public CFConfigurationPlugin(BDXMLManager XMLManager) : base(XMLManager)
        {

        }
        
    }

}
