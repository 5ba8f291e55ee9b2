/*
 * Holds one entry's text and creation time, plus, when debug symbols allow, the source file name
 * and line of the code that raised it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ErrorCollector
{
    public class ECTextEntry : IECEntry
    {
        string m_Text;
        DateTime m_Time;
        int m_LineNumber;
        string m_FileName;
        public ECTextEntry(string Text)
        {
            // Frames 1 and 2 lie above this constructor; the first whose file is not a listed
            // collector file is recorded, and a = 3 ends the loop. Otherwise FileName stays null
            // and LineNumber 0.
            for (int a = 1; a < 3; a++)
            {
                StackFrame stackframe = new StackFrame(a, true);
                if (stackframe.GetFileName() != null)
                {
                    var fi = new FileInfo(stackframe.GetFileName());
                    if (fi.Name != "ECTextEntry.cs" && fi.Name != "ECInfoEntry.cs" && fi.Name != "ECBaseCollector.cs")
                    {
                        m_LineNumber = stackframe.GetFileLineNumber();
                        m_FileName = fi.Name;
                        a = 3;
                    }
                }
            }
            m_Time = DateTime.Now;
            m_Text = Text;
        }
        public string Entry
        {
            get { return m_Text; }
        }

        public DateTime Time
        {
            get { return m_Time; }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public int LineNumber
        {
            get { return m_LineNumber; }
        }
    }
}
