/*
 * Contract for a collector that gathers errors, warnings and logs, reports whether errors or
 * warnings exist, returns them as arrays and writes them to one file.
 */
namespace ErrorCollector
{
    public interface IECCollector
    {
        void AddError(IECEntry NewEntry);
        void AddError(string NewEntry);
        void AddWarning(IECEntry NewEntry);
        void AddWarning(string NewEntry);
        void AddLog(IECEntry NewEntry);
        void AddLog(string NewEntry);
        void AddInfo(IECEntry NewEntry);
        bool HasErrors { get; }
        bool HasWarnings { get; }
        IECEntry[] ErrorEntries { get; }
        IECEntry[] WarningEntries { get; }
        IECEntry[] LogEntries { get; }
        void WriteToFile(string Filename);


    }
}
