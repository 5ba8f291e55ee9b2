/*
 * Checks pieces of the BasicControls library on their own, without the running program: the user
 * text manager's reading of a language configuration, the scan controller's walk over blinkable
 * controls, the number editors' input filter, an enum editor across a language switch, the
 * nullable date picker's format and the grid's copy, paste and caption formatting. Tests that
 * touch the text manager keep the global BCUserTextManager.UserTextManager and put it back in a
 * finally block, so later tests find the manager they had before. The grid test needs a shown
 * window and the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BasicControls;
using BasicInterfaces;
using ErrorCollector;
using Xunit;

namespace Tests
{
    public class BasicControlsTests
    {
        /// <summary>
        /// The member names First and Second are the keys the manager looks up, and the reports
        /// below name them, as in "no text entry with key Second".
        /// </summary>
        enum TestTextID { First, Second }

        class TextManager : BCUserTextManager { }

        /// <summary>
        /// Plain implementations of the configuration interfaces, so a language configuration can
        /// be built in memory without a file.
        /// </summary>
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
                // An unknown key, First twice and one global key, while Second and BTC_Cancel get
                // no entry, so each of the four kinds of report is provoked once.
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

                // Of two entries with the same key the first is kept: "one", not "again".
                Assert.Equal("one", Manager.GetText(TestTextID.First));
                // A key with no entry falls back to the default handed in.
                Assert.Equal("default", Manager.GetText((int)TestTextID.Second, "default"));
                // Global text IDs are filled from the same entry list as the test's own enum.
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

        /// <summary>
        /// Counts RefreshConfigurationStatus calls, so the test can see which blinkable controls
        /// the scan controller reached and how often.
        /// </summary>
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
            // The tiles sit one level down inside a Panel, so the command has to walk nested
            // controls to reach them.
            Main.Controls.Add(new Panel());
            Main.Controls[0].Controls.AddRange(Tiles);
            Main.SendCommandToControls(new BCScanController());
            // Expected 1 and 0: the first tile found is refreshed once and the second not at all,
            // one refresh standing for all tiles.
            Assert.Equal(new[] { 1, 0 }, Tiles.Select(t => t.Refreshed).ToArray());
        }

        [Fact]
        public void NumberEditorsLetTheBoxBeClearedAndANegativeNumberBegun()
        {
            var Integer = new BCIntegerEditor("Delay", 1000);
            var Long = new BCLongEditor("Serial", 1000);
            foreach (TextBox Box in new TextBox[] { Integer.ValueControl, Long.ValueControl })
            {
                // An empty box and a lone minus sign are accepted as in-between states while a
                // number is typed.
                Box.Text = "";
                Assert.Equal("", Box.Text);
                Box.Text = "-";
                Assert.Equal("-", Box.Text);
                Box.Text = "-5";
                // Text that is no number is refused and the last accepted text, "-5", stays.
                Box.Text = "x";
                Assert.Equal("-5", Box.Text);
            }
            Assert.Equal(-5, Integer.Value);
            Assert.Equal(-5L, Long.Value);
        }

        /// <summary>
        /// One member with a fixed caption and one whose caption comes from the text key Second, so
        /// a language switch must change only the second.
        /// </summary>
        enum Mixed { [Caption("Fixed")] Captioned, [TextID((int)TestTextID.Second)] Texted }

        [Fact]
        public void ALanguageSwitchKeepsCaptionsAndTheValue()
        {
            BCUserTextManager Global = BCUserTextManager.UserTextManager;
            try
            {
                var Manager = new TextManager();
                BCUserTextManager.UserTextManager = Manager;
                Func<string, string, Language> Texts = (Name, Second) => new Language { Name = Name, Texts = new List<IBIUserTextConfigurationText> { new TextEntry { Key = "Second", Text = Second } } };
                Manager.Configure(new Configuration { DefaultLanguage = "English", Languages = new List<IBIUserTextConfigurationLanguage> { Texts("English", "second"), Texts("Deutsch", "zweite") } },
                    typeof(TestTextID), new ECBaseCollector());
                // The editor starts on Mixed.Texted; the test checks that this selection survives
                // the rebuilt item list.
                var Editor = new BCEnumEditor(Manager, (int)TestTextID.First, typeof(Mixed), Mixed.Texted);

                Manager.SetLanguage("Deutsch");
                // After the switch the fixed caption stays "Fixed" while the keyed one turns from
                // "second" into "zweite".
                Assert.Equal(new[] { "Fixed", "zweite" }, Editor.ValueControl.Items.Cast<object>().Select(i => i.ToString()).ToArray());
                Assert.Equal(Mixed.Texted, Editor.Value);
            }
            finally
            {
                BCUserTextManager.UserTextManager = Global;
            }
        }

        [Fact]
        public void ADateFieldShowsItsCustomFormat()
        {
            var Picker = new NullableDateTimePicker();
            Picker.Format = DateTimePickerFormat.Custom;
            Picker.CustomFormat = "yyyy";
            // Read through the base DateTimePicker type, so the format must reach the base control
            // and not only a member of the picker.
            Assert.Equal("yyyy", ((DateTimePicker)Picker).CustomFormat);
        }

        enum Switch { [Caption("Off")] Off, [Caption("On")] On }

        [Fact]
        public void TheGridPastesLinesCopiesNothingUnselectedAndShowsCaptionsOfKnownValuesOnly()
        {
            var Grid = new BCGridView { Dock = DockStyle.Fill };
            var Window = new Form();
            Window.Controls.Add(Grid);
            Window.Show();
            try
            {
                // OnKeyPress is protected, so it is called by reflection to feed key characters
                // straight to the grid.
                Action<char> Press = Key => typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Grid, new object[] { new KeyPressEventArgs(Key) });
                Clipboard.SetText("1");
                // A paste (Ctrl+V, character 22) on a grid with no columns or rows; the test fails
                // if it throws.
                Press((char)22);

                Grid.AddColumnEnumDescriptor("Mode", typeof(Switch), false);
                var Table = new System.Data.DataTable();
                Table.Columns.Add("Mode", typeof(int));
                Table.Columns.Add("Name", typeof(string));
                Table.Rows.Add(0, "a");
                Table.Rows.Add(0, "b");
                // Without the new-row line the grid has exactly the two table rows, which the
                // paste below fills.
                Grid.AllowUserToAddRows = false;
                Grid.DataSource = Table;
                Grid[0, 1].Value = 0;
                // A value known to the enum gets its caption as a quoted literal format, so 0
                // shows as "Off".
                Assert.Equal("\"Off\"", Grid[0, 1].Style.Format);
                Grid.ClearSelection();
                // A copy (Ctrl+C, character 3) with no cell selected; it only has to pass.
                Press((char)3);

                Grid.CurrentCell = Grid[0, 0];
                // Tab separates columns and newline rows, so from cell (0,0) this fills Mode and
                // Name of both rows with 1/"c" and 2/"d".
                Clipboard.SetText("1\tc\n2\td");
                Press((char)22);
                Assert.Equal(new object[] { 1, "c", 2, "d" }, new[] { Grid[0, 0].Value, Grid[1, 0].Value, Grid[0, 1].Value, Grid[1, 1].Value });
                Assert.Equal("\"On\"", Grid[0, 0].Style.Format);
                // 2 is no member of Switch, so its cell gets no caption format.
                Assert.Equal("", Grid[0, 1].Style.Format);
            }
            finally
            {
                Window.Dispose();
            }
        }
    }
}
