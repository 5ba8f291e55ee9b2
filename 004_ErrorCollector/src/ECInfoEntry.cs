namespace ErrorCollector
{
    /// <summary>
    /// An information entry: the text with its time and caller, like ECTextEntry; the collector
    /// keeps it with the logs.
    /// </summary>
    public class ECInfoEntry : ECTextEntry
    {
        public ECInfoEntry(string Text)
            : base(Text)
        {
        }
    }
}
