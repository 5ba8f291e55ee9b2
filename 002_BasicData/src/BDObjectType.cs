using System;


using Excel = Microsoft.Office.Interop.Excel;

using ErrorCollector;

namespace BasicData
{
    /// <summary>
    /// Node-Typen im XML-File
    /// </summary>
    public enum BDObjectType  
    {
        /// <summary>
        /// Document-Root
        /// </summary>
        Root = 0,
        /// <summary>
        /// Nodecollection (doesn't appear in file)
        /// </summary>
        Collection = 1,
        /// <summary>
        /// Object-Node
        /// </summary>
        Node = 2
    }

}
