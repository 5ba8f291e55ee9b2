namespace BasicData
{
    /// <summary>
    /// Releases the objects of the spreadsheet application: a COM object through the marshal,
    /// any other object (the Excel stand-in's) needs no release.
    /// </summary>
    internal static class BDMarshal
    {
        public static int ReleaseComObject(object Object)
        {
            if (System.Runtime.InteropServices.Marshal.IsComObject(Object))
            {
                return System.Runtime.InteropServices.Marshal.ReleaseComObject(Object);
            }
            return 0;
        }
    }
}
