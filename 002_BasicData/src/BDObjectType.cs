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
        Node = 2,
        /// <summary>
        /// Document-Root, created also when the file lacks it
        /// </summary>
        AlwaysCreate = Root,
        /// <summary>
        /// Document-Root
        /// </summary>
        Global = Root,
        /// <summary>
        /// Document-Root
        /// </summary>
        root = Root,
        /// <summary>
        /// Object-Node with name and value attributes
        /// </summary>
        NameValue = Node,
        /// <summary>
        /// Object-Node with children
        /// </summary>
        Branch = Node,
        /// <summary>
        /// Object-Node, one row of a table
        /// </summary>
        Table = Node,
        /// <summary>
        /// Object-Node holding data
        /// </summary>
        DATA = Node
    }

}
