#region Using directives
using BasicData;
using System;
using BasicControls;
#endregion

namespace Transducer
{
    /// <summary>
    /// This class provides some parameters for the persistence of the configuration.
    /// Generaly this class provides interfaces to the real application configuration XML-file
    /// </summary>
    [BDObject("SST_Configuration", BDObjectType.Root)]
    public class SSTConfiguration : BDNode
    {
        [BDAttribute("LoaderCommunication")]
        private String m_LoaderCommunication = "";

        [BDAttribute("SerialComServer")]
        private String m_SerialComServer = "";

        [BDAttribute("DiscoveryAddress")]
        private String m_DiscoveryAddress = "";

        /// <summary>
        /// Always false here, whatever the configuration file holds.
        /// </summary>
        public Boolean Development
        {
            get
            {
                return false;
            }
        }

        public Boolean LoaderCommunication
        {
            get
            {
                // The switch is on only for the text "true" in any letter case; any other text or
                // an empty value counts as off.
                if (this.m_LoaderCommunication.ToLower() == "true")
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Where the search for central units is sent: "address" or "address:port" from the
        /// attribute DiscoveryAddress; empty means the broadcast address. The port defaults to
        /// DefaultPort.
        /// </summary>
        public System.Net.IPEndPoint DiscoveryEndPoint(int DefaultPort)
        {
            if (this.m_DiscoveryAddress == "")
                return new System.Net.IPEndPoint(System.Net.IPAddress.Broadcast, DefaultPort);
            string[] Parts = this.m_DiscoveryAddress.Split(':');
            return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Parts[0]), Parts.Length > 1 ? Convert.ToInt32(Parts[1]) : DefaultPort);
        }

        public Boolean SerialComServer
        {
            get
            {
                // The same rule applies here: only "true" in any letter case turns the switch on.
                if (this.m_SerialComServer.ToLower() == "true")
                    return true;
                return false;
            }
        }

        /// <summary>
        /// This registers the type with the node manager, which has to happen before the
        /// configuration node can be read from the XML file.
        /// </summary>
        public static void InitXML()
        {
            BDNodeManager.NodeManager.AddObjectType(typeof(SSTConfiguration));
        }

        public SSTConfiguration()
        {
        }

        public SSTConfiguration(BDXMLManager XMLManager)
            : base(XMLManager)
        {
        }
    }
}
