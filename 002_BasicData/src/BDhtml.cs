/*
 * Builds a small HTML document from an optional head and body section and writes it to a file. The
 * head and body each keep their own lines, indenting them when added and again when their content
 * is generated. BDhtml.Content joins head then body, and CreateFile wraps that text with a doctype
 * line and html tags before writing all of it to FilePath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;

namespace BasicData
{
	public class BDhtml
	{    

        /// <summary>
        /// Leaves FilePath as "", which File.WriteAllText in CreateFile rejects with an exception.
        /// </summary>
        public BDhtml()
		{

		}

        public BDhtml(string FPath)
		{
            m_Filepath = FPath;
		}
        const string DOCTYPE = "<!doctype html>";


        const string OPENING = "<html>";
        const string CLOSING = "</html>";

        const int NSPACES = 2;

        string m_Filepath = "";
        BDhtmlBody m_Body = null;
        BDhtmlHeader m_Header = null;

        public string FilePath
        {
            get { return m_Filepath; }
        }
        /// <summary>
        /// Only the reference is kept, and section content is generated on each read, so lines
        /// added to a section after assigning it still appear in the output.
        /// </summary>
        public BDhtmlBody Body
        {
            set { m_Body = value; }
        }
        public BDhtmlHeader Header
        {
            set { m_Header = value; }
        }

        /// <summary>
        /// A null section is left out; with neither set the result is "", and CreateFile writes
        /// only the doctype and html tags.
        /// </summary>
        public string Content {
            get
            {
                string Retval = "";
                if(m_Header != null)
                {
                    Retval += m_Header.Content;
                }
                if(m_Body != null)
                {
                    Retval += m_Body.Content;
                }
                return Retval;
            }
        }

        public bool CreateFile()
        {
            StringBuilder AllContent = new StringBuilder();

            AllContent.Append(DOCTYPE);
            AllContent.Append(System.Environment.NewLine);
            AllContent.Append(OPENING);
            AllContent.Append(System.Environment.NewLine);

            AllContent.Append(Content);

            AllContent.Append(CLOSING);
            AllContent.Append(System.Environment.NewLine);

            // Any existing file is overwritten; IO errors arrive as exceptions, so the method only
            // ever returns true.
            File.WriteAllText(m_Filepath, AllContent.ToString());


            return true;
        }

		public class BDhtmlHeader
		{
            const string OPENING = "<head>";
            const string CLOSING = "</head>";
            const int NSPACES = 2;

            string m_Title = "";
            List<string> m_Lines;
            public string Title
            {
                get { return m_Title; }
                set { m_Title = value; }
            }

            public string Content
            {
                get { return GenerateContent(); }
            }

			public BDhtmlHeader()
			{
                m_Lines = new List<string>();
			}
			public BDhtmlHeader(string HeaderTitle)
			{
                m_Lines = new List<string>();
                m_Title = HeaderTitle;
			}

            public void AddLine(string Line)
            {
                // Lines end up indented four spaces: two here and two more in GenerateContent, so
                // "<meta>" is stored as "  <meta>" and written as "    <meta>".
                m_Lines.Add(Line.PadLeft(Line.Length + NSPACES));
            }

            private string GenerateContent()
            {
                StringBuilder SB = new StringBuilder();
                // Works on a copy, so inserting the title lines leaves m_Lines unchanged and
                // repeated reads give the same text.
                List<string> Lines = new List<string>(m_Lines);

                SB.Append(OPENING.PadLeft(OPENING.Length + NSPACES));
                SB.Append(System.Environment.NewLine);

                // An empty title adds nothing; a null title passes this check and string.Format
                // writes the tags around empty text.
                if (m_Title != "")
                {
                    // The literals carry two spaces that the loop's padding raises to four, lining
                    // them up with lines from AddLine.
                    Lines.Insert(0, string.Format("  <title> {0} </title>", m_Title));
                    Lines.Insert(1, string.Format("  <h1> {0} </h1>", m_Title));
                }

                for (int i = 0; i < Lines.Count; i++)
                {
                    SB.Append(Lines[i].PadLeft(Lines[i].Length + NSPACES));
                    SB.Append(System.Environment.NewLine);
                }

                SB.Append(CLOSING.PadLeft(CLOSING.Length + NSPACES));
                SB.Append(System.Environment.NewLine);

                return SB.ToString();
            }
		}

        public class BDhtmlBody
        {
            const string OPENING = "<body>";
            const string CLOSING = "</body>";
            const int NSPACES = 2;

		    string m_Content;
            List<string> m_Lines;

            public string Content
            {
                get { return GenerateContent(); }
            }

			public BDhtmlBody()
			{
                m_Lines = new List<string>();
			}

            public void AddLine(string Line)
            {
                m_Lines.Add(Line.PadLeft(Line.Length + NSPACES)); 
            }

            private string GenerateContent()
            {
                StringBuilder SB = new StringBuilder();

                // The tags get two spaces of indent, while the stored lines, already padded by
                // AddLine, get four.
                SB.Append(OPENING.PadLeft( OPENING.Length + NSPACES ) );
                SB.Append(System.Environment.NewLine);

                for(int i = 0; i < m_Lines.Count; i++)
                {
                    SB.Append(m_Lines[i].PadLeft(m_Lines[i].Length + NSPACES));
                    SB.Append(System.Environment.NewLine);
                }

                SB.Append(CLOSING.PadLeft( CLOSING.Length + NSPACES ));
                SB.Append(System.Environment.NewLine);


                return SB.ToString();
            }
        }
	}
    
}
