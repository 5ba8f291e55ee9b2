/*
 * Base type for the objects BDXMLManager builds from XML and writes back.
 */
namespace BasicData
{
    public class BDNode
    {
        protected BDNode()
        {
        }

        protected BDNode(BDXMLManager XMLManager)
        {
        }
    }
}
