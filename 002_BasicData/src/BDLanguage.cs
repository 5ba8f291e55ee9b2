/*
 * Holds a named language entry with its list of text entries and exposes both through the
 * user-text configuration language interface.
 */
using System.Collections.Generic;

using BasicInterfaces;


namespace BasicData
{
	[BDObject("Language", BDObjectType.Node)]
	public class BDLanguage : BDNode, IBIUserTextConfigurationLanguage
	{
		[BDChildCollection("Texts", typeof(BDText))]
		private List<BDText> m_Texts;
		#region IBIUserTextConfigurationLanguage Members

		public string Name
		{
			get { return m_Name; }
		}


		public List<IBIUserTextConfigurationText> Texts
		{
			get
			{
                // A new list is built on every read, so adding or removing entries in the result
                // leaves m_Texts unchanged; the BDText objects in it are the same instances.
                List<IBIUserTextConfigurationText> retval = new List<IBIUserTextConfigurationText>();
                for(int i = 0; i < m_Texts.Count; i++)
                {
                    retval.Add(m_Texts[i]);
                }
                return retval;
			}
		}

		#endregion

		[BDAttribute("Name")]
		private string m_Name = "";

		/// <summary>
		/// Both constructors start with an empty list, so Texts never reads a null m_Texts.
		/// </summary>
		public BDLanguage()
			: base()
		{
			m_Texts = new List<BDText>();
		}
		public BDLanguage(BDXMLManager XMLManager)
			: base(XMLManager)
		{
			m_Texts = new List<BDText>();
		}
	}
}
