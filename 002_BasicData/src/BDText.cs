/*
 * Holds one key/text pair, both empty by default, and exposes them read-only through the user-text
 * configuration text interface.
 */
using BasicInterfaces;

namespace BasicData
{
	[BDObject("Text", BDObjectType.Node)]
	public class BDText : BDNode, IBIUserTextConfigurationText
	{
		#region IBIUserTextConfigurationText Members

		public string Key
		{
			get { return m_Key; }
		}

		public string Text
		{
			get { return m_Text; }
		}

		#endregion

		[BDAttribute("Key")]
		private string m_Key = "";

		[BDAttribute("Text")]
		private string m_Text = "";

		public BDText()
			: base()
		{
		}
		public BDText(BDXMLManager XMLManager)
			: base(XMLManager)
		{
		}
	}
}
