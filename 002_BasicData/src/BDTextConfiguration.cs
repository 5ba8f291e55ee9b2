/*
 * Root object of a text configuration that BDXMLManager reads and writes: the class attribute
 * names its element and marks it as Root, DefaultLanguage is stored as an XML attribute, and a
 * Languages element holds BDLanguage children. InitXML registers the three involved types with the
 * shared node manager, skipping any already registered.
 */
using System.Collections.Generic;

namespace BasicData
{
    [BDObject("TextConfiguration", BDObjectType.Root)]
    public class BDTextConfiguration : BDNode, BasicInterfaces.IBIUserTextConfiguration
    {
        [BDAttribute("DefaultLanguage")]
        private string m_DefaultLanguage = "";
        [BDChildCollection("Languages", typeof(BDLanguage))]
        private List<BDLanguage> m_Languages;

        public string DefaultLanguage
        {
            get { return m_DefaultLanguage; }
        }

        /// <summary>
        /// Copies into a new list on each call, so adding to the result doesn't change the
        /// configuration.
        /// </summary>
        public List<BasicInterfaces.IBIUserTextConfigurationLanguage> Languages
        {
            get
            {
                List<BasicInterfaces.IBIUserTextConfigurationLanguage> value = new List<BasicInterfaces.IBIUserTextConfigurationLanguage>();
                for (int i = 0; i < m_Languages.Count; i++)
                {
                    value.Add(m_Languages[i]);
                }
                return value;
            }
        }

        public static void InitXML()
        {
            if (BDNodeManager.NodeManager.HasObjectType(typeof(BDTextConfiguration)) == false)
                BDNodeManager.NodeManager.AddObjectType(typeof(BDTextConfiguration));
            if (BDNodeManager.NodeManager.HasObjectType(typeof(BDLanguage)) == false)
                BDNodeManager.NodeManager.AddObjectType(typeof(BDLanguage));
            if (BDNodeManager.NodeManager.HasObjectType(typeof(BDText)) == false)
                BDNodeManager.NodeManager.AddObjectType(typeof(BDText));
        }

        /// <summary>
        /// The list must exist before loading, since BDXMLManager appends children to whatever list
        /// the field holds.
        /// </summary>
        public BDTextConfiguration()
        {
            m_Languages = new List<BDLanguage>();
        }
        public BDTextConfiguration(BDXMLManager XMLManager): base(XMLManager)
        {
            m_Languages = new List<BDLanguage>();
        }

    }
}
