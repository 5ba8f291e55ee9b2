using System;

namespace BasicControls
{
    /// <summary>
    /// Gives an enum member the ID of its user text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TextIDAttribute : Attribute
    {
        private int m_TextID;

        public TextIDAttribute(int TextID)
        {
            m_TextID = TextID;
        }

        public int TextID
        {
            get { return m_TextID; }
        }
    }

    /// <summary>
    /// Gives an enum member a fixed caption; it is preferred over a TextIDAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CaptionAttribute : Attribute
    {
        private string m_Caption;

        public CaptionAttribute(string Caption)
        {
            m_Caption = Caption;
        }

        public string Caption
        {
            get { return m_Caption; }
        }
    }
}
