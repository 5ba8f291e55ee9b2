/*
 * Collects error, warning and log entries in three in-memory lists and, for each kind with a base
 * file name, also appends each new entry as a timestamped line to a rotating set of text files.
 * Each Add method takes the instance mutex, adds to its list and writes through SaveToFile and
 * WriteFile. WriteFile picks the current file of three and moves to the next once the current one
 * grows past the size limit. The lists can be read back as copies, dumped into one report file or
 * formatted into a single string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace ErrorCollector
{
    public class ECBaseCollector : IECCollector
    {

        /// <summary>
        /// One list per kind; each Add method appends under the mutex, so list order is the order
        /// in which entries were accepted.
        /// </summary>
        protected ICollection<IECEntry> m_Errors;
        protected ICollection<IECEntry> m_Warnings;
        protected ICollection<IECEntry> m_Logs;
        /// <summary>
        /// Base names of the rotating files; null for a kind turns its file output off, since
        /// WriteFile returns at once.
        /// </summary>
        string m_LogFile, m_WarningFile, m_ErrorFile;
        /// <summary>
        /// Index, 0 to FILESCOUNT - 1, of the file currently written for each kind; it is carried
        /// across calls by ref and is not reset by SetLogFiles.
        /// </summary>
        int m_LogFileIndex, m_WarningFileIndex, m_ErrorFileIndex;
        /// <summary>
        /// When true, file lines carry the source file and line of the entry; only the rotating
        /// files use it, not WriteToFile or AllEntriesToString.
        /// </summary>
        private bool m_WithFileInformation;
        /// <summary>
        /// Runs the three-name constructor first, so InitLogfiles there still sees the flag as
        /// false; the lists are empty at that point, so nothing is written either way.
        /// </summary>
        public ECBaseCollector(string LogFile, string WarningFile, string ErrorFile, bool WithFileInformation) : this(LogFile, WarningFile, ErrorFile)
        {
            m_WithFileInformation = WithFileInformation;
        }
        /// <summary>
        /// Size in bytes above which the current file is abandoned; the check runs before a write,
        /// so a file can end up one entry larger than this.
        /// </summary>
        int MAXLOGFILE = 500000;
        /// <summary>
        /// Number of rotated files per kind, giving suffixes 0, 1 and 2.
        /// </summary>
        int FILESCOUNT = 3;
        /// <summary>
        /// Unnamed per-instance mutex that serializes the Add methods and the entry copies across
        /// threads; the thread holding it may acquire it again.
        /// </summary>
        System.Threading.Mutex mutex = new System.Threading.Mutex();
        public ECBaseCollector(string LogFile, string WarningFile, string ErrorFile)
        {
            m_Errors = new List<IECEntry>();
            m_Warnings = new List<IECEntry>();
            m_Logs = new List<IECEntry>();
            SetLogFiles(LogFile, WarningFile, ErrorFile);

        }
        public ECBaseCollector()
        {
            m_Errors = new List<IECEntry>();
            m_Warnings = new List<IECEntry>();
            m_Logs = new List<IECEntry>();

        }
        /// <summary>
        /// Can be called later to switch or enable file output; entries already collected are then
        /// written into the new files.
        /// </summary>
        public void SetLogFiles(string LogFile, string WarningFile, string ErrorFile)
        {
            m_LogFile = LogFile;
            m_WarningFile = WarningFile;
            m_ErrorFile = ErrorFile;
            InitLogfiles();
        }

        void InitLogfiles()
        {
            // Deletes suffixes 0 to 2 for each configured name, e.g. base "log" removes log0.txt,
            // log1.txt and log2.txt, so a fresh run starts without stale lines.
            for (int FileIndex = 0; FileIndex < FILESCOUNT; FileIndex++)
            {
                if (m_LogFile != null)
                {
                    var lfi = new FileInfo(GetFileName(FileIndex, m_LogFile));
                    if (lfi.Exists)
                    {
                        lfi.Delete();
                    }
                }
                if (m_WarningFile != null)
                {
                    var wfi = new FileInfo(GetFileName(FileIndex, m_WarningFile));
                    if (wfi.Exists)
                    {
                        wfi.Delete();
                    }
                }
                if (m_ErrorFile != null)
                {
                    var efi = new FileInfo(GetFileName(FileIndex, m_ErrorFile));
                    if (efi.Exists)
                    {
                        efi.Delete();
                    }
                }

            }

            // Replays the entries already in memory into the fresh files, starting at each kind's
            // current index.
            WriteListToFile(m_Logs, m_LogFile, ref m_LogFileIndex);
            WriteListToFile(m_Warnings, m_WarningFile, ref m_WarningFileIndex);
            WriteListToFile(m_Errors, m_ErrorFile, ref m_ErrorFileIndex);
        }
        private void WriteListToFile(ICollection<IECEntry> EntryCollection, string FileName, ref int FileIndex)
        {
            if (FileName != null)
            {
                // Works on an array copy of the collection; each line uses the same layout as
                // SaveToFile.
                var Liste = EntryCollection.ToArray();
                for (int a = 0; a < Liste.Length; a++)
                {
                    string EntryText = Liste[a].Entry;
                    var Time = Liste[a].Time.ToString();
                    if (m_WithFileInformation)
                    {
                        EntryText = String.Format("{0} Line {1}: {2}", Liste[a].FileName, Liste[a].LineNumber, EntryText);
                    }
                    WriteFile(String.Format("{0} {1}\r\n", Time, EntryText), FileName, ref FileIndex);
                }
            }
        }

        private string GetFileName(int FileIndex, string FileName)
        {
            // Appends the index as one digit plus .txt, e.g. base "logs/err" and index 1 give
            // logs/err1.txt.
            return String.Format("{0}{1}.txt", FileName, FileIndex.ToString("D1"));
        }
        public void AddError(IECEntry NewEntry)
        {
            try
            {
                // List add and file write happen together under the lock, so lines in the file
                // follow the list order.
                mutex.WaitOne();
                m_Errors.Add(NewEntry);
                SaveToFile(NewEntry, m_ErrorFile, ref m_ErrorFileIndex);
                mutex.ReleaseMutex();
            }
            catch (Exception)
            {
                // A failed file write is swallowed after the lock is released; the entry stays in
                // the list because it was added first.
                mutex.ReleaseMutex();
            }
        }
        public void AddError(string NewText)
        {
            AddError(new ECTextEntry(NewText));
        }

        public void AddWarning(IECEntry NewEntry)
        {
            try
            {
                mutex.WaitOne();
                m_Warnings.Add(NewEntry);
                SaveToFile(NewEntry, m_WarningFile, ref m_WarningFileIndex);
                mutex.ReleaseMutex();
            }
            catch (Exception)
            {
                mutex.ReleaseMutex();
            }
        }
        public void AddWarning(string NewText)
        {
            AddWarning(new ECTextEntry(NewText));
        }
        public void AddLog(IECEntry NewEntry)
        {
            try
            {
                mutex.WaitOne();
                m_Logs.Add(NewEntry);
                SaveToFile(NewEntry, m_LogFile, ref m_LogFileIndex);
                mutex.ReleaseMutex();
            }
            catch (Exception)
            {
                mutex.ReleaseMutex();
            }
        }
        public void AddLog(string NewText)
        {
            AddLog(new ECTextEntry(NewText));
        }
        /// <summary>
        /// Information is kept and written with the logs.
        /// </summary>
        public void AddInfo(IECEntry NewEntry)
        {
            AddLog(NewEntry);
        }
        /// <summary>
        /// Stores the full exception text, including its stack trace, as an error entry.
        /// </summary>
        public void AddException(Exception e)
        {
            AddError(new ECTextEntry(e.ToString()));
        }
        private void SaveToFile(IECEntry NewEntry, string FileName, ref int FileIndex)
        {
            string Text;
            if (m_WithFileInformation)
            {
                Text = string.Format("{0} Line {1}: {2}", NewEntry.FileName, NewEntry.LineNumber, NewEntry.Entry);

            }
            else
            {
                Text = NewEntry.Entry;
            }
            Text = String.Format("{0} {1}\r\n", NewEntry.Time.ToString(), Text);
            WriteFile(Text, FileName, ref FileIndex);
        }

        private void WriteFile(string Text, string FileName, ref int FileIndex)
        {
            if (FileName == null) return;
            FileInfo f = new FileInfo(GetFileName(FileIndex, FileName));
            // Rotation: when the current file exceeds MAXLOGFILE the index moves on, wrapping from
            // 2 to 0, and the target file is deleted so it starts empty; e.g. a full err2.txt
            // makes the next line start a new err0.txt.
            if (f.Exists && f.Length > MAXLOGFILE)
            {
                FileIndex++;
                if (FileIndex >= FILESCOUNT) FileIndex = 0;
                f = new FileInfo(GetFileName(FileIndex, FileName));
                if (f.Exists) f.Delete();
            }

            StreamWriter writer = null;
            // Appends to an existing file; otherwise creates it, making its directory first when
            // that is missing.
            if (f.Exists)
            {
                writer = f.AppendText();
            }
            else
            {
                if (!f.Directory.Exists)
                {

                    Directory.CreateDirectory(f.Directory.FullName);
                }
                writer = f.CreateText();
            }
            // Closing after every write, also after a failed one, releases the file between entries
            // so other readers can open it.
            try
            {
                writer.Write(Text);
                writer.Flush();
            }
            finally
            {
                writer.Close();
            }
        }


        public bool HasErrors
        {
            get { return m_Errors.Count > 0; }
        }

        public bool HasWarnings
        {
            get { return m_Warnings.Count > 0; }
        }

        /// <summary>
        /// Copied under the lock, so an entry added meanwhile cannot disturb the copy.
        /// </summary>
        private IECEntry[] CopyOf(ICollection<IECEntry> Entries)
        {
            mutex.WaitOne();
            try { return Entries.ToArray(); }
            finally { mutex.ReleaseMutex(); }
        }

        public IECEntry[] ErrorEntries
        {
            get { return CopyOf(m_Errors); }
        }

        public IECEntry[] WarningEntries
        {
            get { return CopyOf(m_Warnings); }
        }

        public IECEntry[] LogEntries
        {
            get { return CopyOf(m_Logs); }
        }

        /// <summary>
        /// Overwrites the target file with sections for errors, warnings and logs, each skipped
        /// when empty, one "time text" line per entry; any exception, e.g. from an unwritable path,
        /// is swallowed.
        /// </summary>
        public void WriteToFile(string Filename)
        {

            try
            {
                StreamWriter writer = new StreamWriter(Filename);
                StringBuilder logs = new StringBuilder();
                if (HasErrors)
                {
                    logs.Append("***** Errors *****");
                    logs.Append(Environment.NewLine);
                    for (int a = 0; a < ErrorEntries.Length; a++)
                    {
                        logs.Append(ErrorEntries[a].Time);
                        logs.Append(" ");
                        logs.Append(ErrorEntries[a].Entry);
                        logs.Append(Environment.NewLine);
                    }
                }
                if (HasWarnings)
                {
                    logs.Append("***** Warnings *****");
                    logs.Append(Environment.NewLine);
                    for (int a = 0; a < WarningEntries.Length; a++)
                    {
                        logs.Append(WarningEntries[a].Time);
                        logs.Append(" ");
                        logs.Append(WarningEntries[a].Entry);
                        logs.Append(Environment.NewLine);
                    }

                }
                if (LogEntries.Length > 0)
                {
                    logs.Append("***** Logs *****");
                    logs.Append(Environment.NewLine);
                    for (int a = 0; a < LogEntries.Length; a++)
                    {
                        logs.Append(LogEntries[a].Time);
                        logs.Append(" ");
                        logs.Append(LogEntries[a].Entry);
                        logs.Append(Environment.NewLine);
                    }
                }


                writer.Write(logs.ToString());
                writer.Close();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Plain gives only the text per line; WithDate puts the time and a space before it.
        /// </summary>
        public enum FormatType { Plain, WithDate };
        /// <summary>
        /// Unlike WriteToFile, all three headers are always written, even for empty kinds, and the
        /// lists are read directly rather than through copies.
        /// </summary>
        public string AllEntriesToString(FormatType Format)
        {
            StringBuilder AllEntries = new StringBuilder();
            AllEntries.Append("***** Errors *****");
            AllEntries.Append(Environment.NewLine);
            MakeEntries(Format, AllEntries, m_Errors);
            AllEntries.Append("***** Warnings *****");
            AllEntries.Append(Environment.NewLine);
            MakeEntries(Format, AllEntries, m_Warnings);
            AllEntries.Append("***** Logs *****");
            AllEntries.Append(Environment.NewLine);
            MakeEntries(Format, AllEntries, m_Logs);


            return AllEntries.ToString();
        }

        private void MakeEntries(FormatType Format, StringBuilder AllEntries, ICollection<IECEntry> Objects)
        {
            for (int a = 0; a < Objects.Count; a++)
            {
                var Obj = Objects.ToArray()[a];
                switch (Format)
                {
                    case FormatType.Plain:
                        AllEntries.Append(Obj.Entry);
                        AllEntries.Append(Environment.NewLine);
                        break;
                    case FormatType.WithDate:
                        AllEntries.Append(Obj.Time.ToString());
                        AllEntries.Append(" ");
                        AllEntries.Append(Obj.Entry);
                        AllEntries.Append(Environment.NewLine);
                        break;
                }
            }
        }
    }
}
