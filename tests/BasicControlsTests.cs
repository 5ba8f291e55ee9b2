using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BasicControls;
using BasicInterfaces;
using ErrorCollector;
using Xunit;

namespace Tests
{
    public class BasicControlsTests
    {
        enum TestTextID { First, Second }

        class TextManager : BCUserTextManager { }

        class TextEntry : IBIUserTextConfigurationText
        {
            public string Key { get; set; }
            public string Text { get; set; }
        }

        class Language : IBIUserTextConfigurationLanguage
        {
            public string Name { get; set; }
            public List<IBIUserTextConfigurationText> Texts { get; set; }
        }

        class Configuration : IBIUserTextConfiguration
        {
            public string DefaultLanguage { get; set; }
            public List<IBIUserTextConfigurationLanguage> Languages { get; set; }
        }

        [Fact]
        public void UnknownAndMissingTextKeysAreReportedAndTheDefaultIsKept()
        {
            BCUserTextManager Global = BCUserTextManager.UserTextManager;
            try
            {
                var Texts = new List<IBIUserTextConfigurationText>
                {
                    new TextEntry { Key = "First", Text = "one" },
                    new TextEntry { Key = "Stranger", Text = "?" },
                    new TextEntry { Key = "First", Text = "again" },
                    new TextEntry { Key = "BTC_OK", Text = "Okay" }
                };
                var Log = new ECBaseCollector();
                var Manager = new TextManager();
                Manager.Configure(new Configuration { DefaultLanguage = "English", Languages = new List<IBIUserTextConfigurationLanguage> { new Language { Name = "English", Texts = Texts } } },
                    typeof(TestTextID), Log);

                Assert.Equal("one", Manager.GetText(TestTextID.First));
                Assert.Equal("default", Manager.GetText((int)TestTextID.Second, "default"));
                Assert.Equal("Okay", Manager.GetText(GlobalTextID.BTC_OK));
                string[] Errors = Log.ErrorEntries.Select(e => e.Entry).ToArray();
                Assert.Contains(Errors, e => e.Contains("unnecessary entry with key Stranger"));
                Assert.Contains(Errors, e => e.Contains("second text entry with key First"));
                Assert.Contains(Errors, e => e.Contains("no text entry with key Second"));
                Assert.Contains(Errors, e => e.Contains("no text entry with key BTC_Cancel"));
            }
            finally
            {
                BCUserTextManager.UserTextManager = Global;
            }
        }

        class Tile : Control, IBCBlinkable
        {
            public int Refreshed;
            public BlinkIndicatorType BlinkIndicatorType { get; set; }
            public void BlinkActivation(bool BlinkState) { }
            public void RefreshConfigurationStatus() { Refreshed++; }
        }

        [Fact]
        public void TheScanControllerRefreshesOnceForAllTiles()
        {
            var Main = new BCBasicUserControl();
            var Tiles = new[] { new Tile(), new Tile() };
            Main.Controls.Add(new Panel());
            Main.Controls[0].Controls.AddRange(Tiles);
            Main.SendCommandToControls(new BCScanController());
            Assert.Equal(new[] { 1, 0 }, Tiles.Select(t => t.Refreshed).ToArray());
        }
    }
}
