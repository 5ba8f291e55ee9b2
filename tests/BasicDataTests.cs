/*
 * Saves BDNode trees to XML with BDXMLManager and loads them back, using a root document type with
 * three attributes and a child collection of items. The static constructor registers both types
 * with the global node manager before any test runs, since loading maps element names to
 * registered types. The other tests cover a node type refused as a root, unknown elements, missing
 * attributes and the CRC-32 checksum.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using BasicData;
using ErrorCollector;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Marked as a root type, which Save accepts as the top of a document; TestItem, a node type,
    /// is refused there.
    /// </summary>
    [BDObject("TestDocument", BDObjectType.Root)]
    public class TestDocument : BDNode
    {
        [BDAttribute("Name")]
        internal string m_Name;
        [BDAttribute("Count")]
        internal int m_Count;
        [BDAttribute("Enabled")]
        internal bool m_Enabled;
        [BDChildCollection("Items", typeof(TestItem))]
        internal List<TestItem> m_Items = new List<TestItem>();

        public TestDocument() { }
        public TestDocument(BDXMLManager XMLManager) : base(XMLManager) { }
    }

    [BDObject("TestItem", BDObjectType.Node)]
    public class TestItem : BDNode
    {
        [BDAttribute("Value")]
        internal int m_Value;

        public TestItem() { }
        public TestItem(BDXMLManager XMLManager) : base(XMLManager) { }
    }

    public class BasicDataTests
    {
        static BasicDataTests()
        {
            BDNodeManager.NodeManager.AddObjectType(typeof(TestDocument));
            BDNodeManager.NodeManager.AddObjectType(typeof(TestItem));
        }

        /// <summary>
        /// Writes Xml into a fresh folder and loads it; Result starts true and is passed by ref, so
        /// a failed load shows as false.
        /// </summary>
        static BDNode Load(string Xml, ECBaseCollector Collector, out bool Result)
        {
            string File = Path.Combine(TestPaths.NewFolder(), "test.xml");
            System.IO.File.WriteAllText(File, Xml);
            Result = true;
            return new BDXMLManager().Load(Collector, File, ref Result);
        }

        [Fact]
        public void GlobalRootRoundTripsThroughSaveAndLoad()
        {
            var Document = new TestDocument { m_Name = "first", m_Count = 7, m_Enabled = true };
            Document.m_Items.Add(new TestItem { m_Value = 3 });
            Document.m_Items.Add(new TestItem { m_Value = 4 });
            var Collector = new ECBaseCollector();
            string File = Path.Combine(TestPaths.NewFolder(), "saved.xml");

            Assert.True(new BDXMLManager().Save(Collector, File, Document));
            bool Result = true;
            var Loaded = (TestDocument)new BDXMLManager().Load(Collector, File, ref Result);

            Assert.True(Result);
            Assert.Equal("first", Loaded.m_Name);
            Assert.Equal(7, Loaded.m_Count);
            Assert.True(Loaded.m_Enabled);
            // Child order survives the round trip: 3, then 4.
            Assert.Equal(new[] { 3, 4 }, Loaded.m_Items.ConvertAll(i => i.m_Value));
        }

        [Fact]
        public void SaveRefusesARootThatIsANode()
        {
            var Collector = new ECBaseCollector();
            Assert.False(new BDXMLManager().Save(Collector, Path.Combine(TestPaths.NewFolder(), "x.xml"), new TestItem()));
            Assert.True(Collector.HasErrors);
        }

        [Fact]
        public void UnknownElementsFailTheLoad()
        {
            var Collector = new ECBaseCollector();
            bool Result;
            Assert.Null(Load("<Unknown />", Collector, out Result));
            Assert.False(Result);
            // The first error names the unknown element.
            Assert.Contains("Unknown", Collector.ErrorEntries[0].Entry);

            // An unknown element nested inside a known collection fails the load as well.
            Load("<TestDocument><Items><Stranger /></Items></TestDocument>", Collector, out Result);
            Assert.False(Result);
        }

        [Fact]
        public void MissingAttributesTakeTheirDefaults()
        {
            var Collector = new ECBaseCollector();
            bool Result;
            var Loaded = (TestDocument)Load("<?xml version=\"1.0\"?><TestDocument Enabled=\"True\" />", Collector, out Result);
            Assert.True(Result);
            // A missing string attribute loads as an empty string, not null.
            Assert.Equal("", Loaded.m_Name);
            Assert.Equal(0, Loaded.m_Count);
            Assert.False(Loaded.m_Enabled);
        }

        [Fact]
        public void TheChecksumIsCRC32()
        {
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII digits "123456789".
            Assert.Equal(0xCBF43926u, BDCRC32.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
