/*
 * Tests pieces that run without the host: log4net-backed logging and the span timer,
 * UnitTestData's naming, constructor choice and log file, the extender provider, and two WinForms
 * dialogs driven through their private controls. Parallel test runs are disabled for the assembly
 * because the tests change process-wide state, such as the current directory, the log4net
 * configuration and the set of open forms that Windows watches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using VS.Logging;
using VSTools.Converters.UI;
using VSTools.Generators.UnitTests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VSTools.Tests
{
    /// <summary>
    /// The parts that need no host: logging, UnitTestData's helpers and the converter's dialogs.
    /// </summary>
    public class Parts
    {
        /// <summary>
        /// Writes a log4net config with one file appender at the given level and the pattern
        /// "%level %message", initialises Logger from it and runs the calls. It then shuts the
        /// repository down so the appender flushes and closes before the file is read.
        /// </summary>
        static string LogToFile(string level, Action log)
        {
            var file = Path.GetTempFileName();
            var config = Path.GetTempFileName();
            File.WriteAllText(config, "<log4net><appender name='f' type='log4net.Appender.FileAppender'><file value='" + file +
                "' /><appendToFile value='false' /><layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %message%newline' /></layout></appender>" +
                "<root><level value='" + level + "' /><appender-ref ref='f' /></root></log4net>");
            Logger.Init(new FileInfo(config));
            log();
            log4net.LogManager.ShutdownRepository();
            return File.ReadAllText(file);
        }

        [Fact]
        public void LoggerWritesTheConfiguredLevelsToItsAppender()
        {
            var text = LogToFile("INFO", () =>
            {
                Logger.LogDebug("d {0}", 1);
                Logger.LogInfo("i {0}", 2);
                Logger.LogWarn("w");
                Logger.LogError("e");
                Logger.LogFatal("f");
            });
            // Debug falls below INFO and is dropped; carriage returns are stripped because the
            // newline pattern writes the platform's line ending.
            Assert.Equal("INFO i 2\nWARN w\nERROR e\nFATAL f\n", text.Replace("\r", ""));
        }

        [Fact]
        public void TimeSpanLoggerTotalAddsUpItsSpans()
        {
            var timer = new TimeSpanLogger();
            var text = LogToFile("DEBUG", () =>
            {
                // Each span is logged with its length in parentheses, which the regex below
                // extracts.
                timer.Start(); Thread.Sleep(30); timer.StopAndLog("one");
                timer.Start(); Thread.Sleep(20); timer.StopAndLog("two");
                timer.LogTotal("all");
            });
            var spans = Regex.Matches(text, @"\(([\d.]+)\)");
            double first = double.Parse(spans[0].Groups[1].Value), second = double.Parse(spans[1].Groups[1].Value);
            Assert.True(first >= 30 && second >= 20);
            // The total must equal the sum of the two spans to three decimals; for example, 30.412
            // and 20.108 give 50.520.
            Assert.Equal(first + second, double.Parse(spans[2].Groups[1].Value), 3);
        }

        /// <summary>
        /// Constructors with two, one and three parameters, so the shortest is the single-int one.
        /// </summary>
        class Sample
        {
            public Sample(int a, string b) { }
            public Sample(int a) { }
            public Sample(string a, int b, bool c) { }
        }

        [Fact]
        public void UnitTestDataNamesMocksAndPicksTheShortestConstructor()
        {
            Assert.Equal("_RepositoryMock", UnitTestData.GetMockName(typeof(IRepository)));
            Assert.Equal("_ItemMock", UnitTestData.GetMockName(typeof(Item)));
            Assert.Equal("_ListMock", UnitTestData.GetMockName(typeof(List<int>)));
            Assert.Equal(new[] { typeof(int) }, Array.ConvertAll(UnitTestData.GetConstructorParameterInfo(typeof(Sample)), p => p.ParameterType));
            // Closed has only a private constructor, so an empty parameter array comes back.
            Assert.Empty(UnitTestData.GetConstructorParameterInfo(typeof(Parts).GetNestedType("Closed", BindingFlags.NonPublic)));
        }

        [Fact]
        public void ExtenderProviderDeclinesEveryObject()
        {
            var provider = new ExtenderProvider();
            // CanExtend is false for a plain object, and GetExtender hands back the provider
            // itself.
            Assert.False(provider.CanExtend("{CATID}", "Extender", new object()));
            Assert.Same(provider, provider.GetExtender("{CATID}", "Extender", new object(), null, 1));
        }

        [Fact]
        public void UnitTestDataLogAppendsToItsFile()
        {
            // C:\Log.txt is a relative path here, resolved in a folder that holds a "C:" folder.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "C:"));
            // The current directory is process-wide, so it is restored and the folder removed even
            // when the assertion fails.
            var current = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                UnitTestData.Log("one");
                UnitTestData.Log("two");
                // Each Log call appends its text followed by a line break.
                Assert.Equal("one" + Environment.NewLine + "two" + Environment.NewLine, File.ReadAllText(Path.Combine(folder, "C:", "Log.txt")));
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Directory.Delete(folder, true);
            }
        }

        interface IRepository { }
        class Item { }
        class Closed { Closed() { } }

        /// <summary>
        /// Shows the form without blocking and pumps queued messages, so its controls are filled
        /// before the test reads them through Windows.Field.
        /// </summary>
        static CheckBoxFilterListForm ShowFilter(IDictionary<string, bool> items)
        {
            var form = new CheckBoxFilterListForm(items);
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void CheckBoxFilterListFormWritesTicksBackOnOkOnly()
        {
            var items = new Dictionary<string, bool> { { "A", true }, { "B", false }, { "C", true } };
            using (var form = ShowFilter(items))
            {
                var list = Windows.Field<CheckedListBox>(form, "ItemsCheckedListBox");
                // The All box starts cleared because B is unticked.
                Assert.False(Windows.Field<CheckBox>(form, "AllCheckBox").Checked);
                list.SetItemChecked(0, false);
                list.SetItemChecked(1, true);
                // Cancel closes without writing back, so A and B keep their values.
                Windows.Field<Button>(form, "CancelButton").PerformClick();
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
                Assert.True(items["A"] && !items["B"]);
                // OK copies every item's tick into the dictionary, giving A false, B true and C
                // still true.
                Windows.Field<Button>(form, "OKButton").PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.True(!items["A"] && items["B"] && items["C"]);
            }
        }

        [Fact]
        public void CheckBoxFilterListFormAllBoxTicksAndUntickingOneClearsIt()
        {
            using (var form = ShowFilter(new Dictionary<string, bool> { { "A", true }, { "B", true }, { "C", true } }))
            {
                var list = Windows.Field<CheckedListBox>(form, "ItemsCheckedListBox");
                var all = Windows.Field<CheckBox>(form, "AllCheckBox");
                Assert.True(all.Checked);
                // Unticking one item clears the All box while the other two stay ticked; setting
                // All afterwards ticks or clears every item.
                list.SetItemChecked(1, false);
                Assert.False(all.Checked);
                Assert.Equal(2, list.CheckedItems.Count);
                all.Checked = true;
                Assert.Equal(3, list.CheckedItems.Count);
                all.Checked = false;
                Assert.Empty(list.CheckedItems);
            }
        }

        [Fact]
        public void StatusFormCancelRaisesOnCancel()
        {
            using (var form = new StatusForm())
            {
                var cancelled = 0;
                form.OnCancel += (sender, e) => cancelled++;
                form.Show();
                // Progress is set to two steps and advanced by one, so Cancel is pressed mid-run,
                // and the handler must fire exactly once.
                form.ResetOverallStatus(2);
                form.StepOverall();
                Windows.Field<Button>(form, "CancelButton").PerformClick();
                Assert.Equal(1, cancelled);
            }
        }
    }
}
