/*
 * Read-only view of one entry: text, time, source file and line.
 */
using System;

namespace ErrorCollector
{
    public interface IECEntry
    {
        string Entry { get; }
        DateTime Time { get; }
        string FileName { get; }
        int LineNumber { get; }
    }
}
