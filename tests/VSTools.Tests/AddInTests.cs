/*
 * Loads add-ins through the VSHost Host and checks what they leave in its Dte: the Tools menu, the
 * registered command names, each command's QueryStatus answer, what Exec does with an exception,
 * and what Disconnect removes. MenuXmlRules and the Exec test drive MenuLoader through RuleAddIn,
 * whose menu file is the static RuleAddIn.Xml path. WithRules fills that path before the solution
 * starts, and Dispose clears it after each test. Several tests connect further add-in instances by
 * hand to the same Dte, so menus and commands from earlier connections stay visible to later
 * asserts.
 */
using System;
using System.IO;
using System.Linq;
using EnvDTE;
using Extensibility;
using VS.AddIn;
using VS.AddIn.Interfaces;
using VSHost;
using Xunit;

namespace VSTools.Tests
{
    /// <summary>
    /// An add-in of the tests' own, whose menu file each test writes, for MenuLoader's rules.
    /// </summary>
    public class RuleAddIn : AddInBase
    {
        /// <summary>
        /// Static, so one setting reaches RuleAddIn instances created by the host as well as by the
        /// test.
        /// </summary>
        public static string Xml;

        public override string Name
        {
            get { return "Rules"; }
        }

        /// <summary>
        /// Found by the generic Connect too, where it names no class and adds nothing.
        /// </summary>
        public override string CommandsXmlFile
        {
            get
            {
                // With nothing set, writes a temp file holding a menu with no children and keeps
                // its path, so later reads return that file until Dispose clears the field.
                if (Xml == null)
                    File.WriteAllText(Xml = Path.GetTempFileName(), "<Menu Name='None' />");
                return Xml;
            }
        }
    }

    /// <summary>
    /// The tests' menu and command implement the add-in's interfaces directly; MenuLoader hands
    /// them the application object.
    /// </summary>
    public class RuleMenu : IApplicationMenu
    {
        public RuleMenu(object application) { }
        public string Name { get { return "Rule Menu"; } }
        public string DisplayName { get { return Name; } }
        public bool Visible { get { return true; } }
        public bool Enabled { get { return true; } }
        /// <summary>
        /// Answers Supported alone, with no Enabled flag.
        /// </summary>
        public vsCommandStatus QueryStatus() { return vsCommandStatus.vsCommandStatusSupported; }
    }

    /// <summary>
    /// Listing IApplicationMenu again makes calls through that interface reach this class's new
    /// DisplayName, which throws; without it, they would reach RuleMenu's DisplayName.
    /// </summary>
    public class BrokenMenu : RuleMenu, IApplicationMenu
    {
        public BrokenMenu(object application) : base(application) { }
        public new string DisplayName { get { throw new InvalidOperationException("no popup"); } }
    }

    public class FailingCommand : RuleMenu, IApplicationCommand
    {
        public FailingCommand(object application) : base(application) { }
        /// <summary>
        /// Name, DisplayName and ToolTip all give Fail, which the tests expect as the menu caption
        /// and after each ProgID in the command names.
        /// </summary>
        public new string Name { get { return "Fail"; } }
        public new string DisplayName { get { return Name; } }
        public string ToolTip { get { return Name; } }
        /// <summary>
        /// Throws so that the Exec test can check the message reaches a window.
        /// </summary>
        public void Execute() { throw new InvalidOperationException("boom"); }
    }

    public class AddInTests : IDisposable
    {
        /// <summary>
        /// xUnit disposes the class after each test; clearing Xml stops the next test from reading
        /// a file that an earlier test rewrote.
        /// </summary>
        public void Dispose()
        {
            RuleAddIn.Xml = null;
        }

        /// <summary>
        /// The expected output of Host.PrintMenu, indented two more spaces per level; it uses \n
        /// only because MenuOf strips \r.
        /// </summary>
        const string Menu = "Tools\n  VSTools\n    Unit Tests\n      New Unit Test\n      Bulk Unit Tests\n      New Unit Test Project\n" +
                            "    Unit Test Conversion\n      NUnit To MSTest\n      MSTest To NUnit\n";
        /// <summary>
        /// Command names in registration order, without the ProgID prefix the tests add.
        /// </summary>
        static readonly string[] Names = { "NewUnitTest", "BulkUnitTests", "NewUnitTestProject", "NUnitToMSTest", "MSTestToNUnit" };

        static string MenuOf(Host host)
        {
            var text = new StringWriter();
            host.PrintMenu(text);
            // Dropping \r makes the comparison independent of Environment.NewLine.
            return text.ToString().Replace("\r", "");
        }

        /// <summary>
        /// Covers the add-in's own class in both connect modes and the generic Connect; all three
        /// cases must give the same menu and commands.
        /// </summary>
        [Theory]
        [InlineData("VSTools.VSToolsAddIn", false)]
        [InlineData("VSTools.VSToolsAddIn", true)]
        [InlineData("VS.AddIn.Connect", false)]
        public void LoadingBuildsTheMenuAndOneCommandPerClass(string addIn, bool afterStartup)
        {
            using (var solution = new Started("Shop", "Shop.sln").Start(addIn, afterStartup))
            {
                Assert.Equal(Menu, MenuOf(solution.Host));
                // Host uses the class name as the ProgID, so each command name is the class name,
                // a dot and the command.
                Assert.Equal(Names.Select(n => addIn + "." + n), solution.Host.Dte.Commands.List.Select(c => c.Name));
            }
        }

        [Fact]
        public void QueryStatusFollowsEachCommand()
        {
            // Order.cs is opened so that there is an active document until it is closed below.
            using (var solution = new Started("Shop", "Shop.sln").Start(open: "Shop/Model/Order.cs"))
            {
                var host = solution.Host;
                var enabled = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
                Assert.Equal(enabled, host.Status("NewUnitTest"));
                Assert.Equal(vsCommandStatus.vsCommandStatusSupported, host.Status("MSTestToNUnit"));
                // A name the add-in does not own leaves the status as it was passed in, here
                // Latched.
                Assert.Equal(vsCommandStatus.vsCommandStatusLatched, host.Status("NoSuchCommand", vsCommandStatus.vsCommandStatusLatched));
                host.Dte.ActiveDocument.ActiveWindow.Close(vsSaveChanges.vsSaveChangesNo);
                // Once the document is closed, NewUnitTest falls back to Supported, while
                // NUnitToMSTest is enabled with no document open.
                Assert.Equal(vsCommandStatus.vsCommandStatusSupported, host.Status("NewUnitTest"));
                Assert.Equal(enabled, host.Status("NUnitToMSTest"));
            }
        }

        [Fact]
        public void BeforeTheMenusLoadEveryCommandIsUnsupported()
        {
            using (var solution = new Started("Shop", "Shop.sln").Start())
            {
                // A second instance, connected in command-line mode and never given
                // OnStartupComplete, so its menus are not loaded.
                var connect = new VSTools.VSToolsAddIn();
                Array custom = new object[0];
                ((IDTExtensibility2)connect).OnConnection(ComProxy.Wrap(solution.Host.Dte), ext_ConnectMode.ext_cm_CommandLine, ComProxy.Wrap(new VSHost.AddIn("VSTools.VSToolsAddIn")), ref custom);
                var status = vsCommandStatus.vsCommandStatusEnabled;
                object text = null;
                ((IDTCommandTarget)connect).QueryStatus("VSTools.VSToolsAddIn.NewUnitTest", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
                // Enabled went in and Unsupported came out: before the menus load, QueryStatus
                // overwrites the status even for the add-in's own command.
                Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, status);
            }
        }

        /// <summary>
        /// Sets the path before the solution starts, so an add-in connecting afterwards reads this
        /// XML.
        /// </summary>
        static Started WithRules(string xml)
        {
            RuleAddIn.Xml = Path.GetTempFileName();
            File.WriteAllText(RuleAddIn.Xml, xml);
            return new Started("Shop", "Shop.sln");
        }

        [Fact]
        public void ExecRunsTheNamedCommandAndShowsWhatItThrows()
        {
            // RuleAddIn itself is the host's add-in here, so its ProgID is its class name.
            using (var solution = WithRules("<Menu Name='RuleMenu'><Command Name='FailingCommand' /></Menu>").Start("VSTools.Tests.RuleAddIn"))
            using (var windows = new Windows())
            {
                Assert.Equal("Tools\n  Rule Menu\n    Fail\n", MenuOf(solution.Host));
                // Exec reports the command as handled even though it threw, and the exception
                // message appears in the single window after the command's name.
                Assert.True(solution.Host.Exec("Fail"));
                Assert.Contains("the Fail command." + Environment.NewLine + "boom", windows.Texts.Single());
                Assert.False(solution.Host.Exec("NoSuchCommand"));
            }
        }

        [Fact]
        public void MenuXmlRules()
        {
            // A menu or command class that does not exist is skipped, and so is the command nested
            // inside the unknown menu.
            using (var solution = WithRules("<Menu Name='RuleMenu'><Menu Name='NoSuchMenu'><Command Name='FailingCommand' /></Menu><Command Name='NoSuchCommand' /></Menu>").Start())
            {
                var host = solution.Host;
                Array custom = new object[0];
                var rules = new RuleAddIn();
                ((IDTExtensibility2)rules).OnConnection(ComProxy.Wrap(host.Dte), ext_ConnectMode.ext_cm_AfterStartup, ComProxy.Wrap(new VSHost.AddIn("Rules")), ref custom);
                // Rule Menu is added after VSTools with no commands, and no Rules. command is
                // registered.
                Assert.Equal(Menu + "  Rule Menu\n", MenuOf(host));
                Assert.DoesNotContain(host.Dte.Commands.List, c => c.Name.StartsWith("Rules."));

                // Align='top' puts the new popup first under Tools, above VSTools.
                File.WriteAllText(RuleAddIn.Xml, "<Menu Name='RuleMenu' Align='top'><Command Name='FailingCommand' /></Menu>");
                var first = new RuleAddIn();
                ((IDTExtensibility2)first).OnConnection(ComProxy.Wrap(host.Dte), ext_ConnectMode.ext_cm_AfterStartup, ComProxy.Wrap(new VSHost.AddIn("Top")), ref custom);
                Assert.StartsWith("Tools\n  Rule Menu\n    Fail\n  VSTools\n", MenuOf(host));

                var memory = new log4net.Appender.MemoryAppender();
                log4net.Config.BasicConfigurator.Configure(memory);
                // A further add-in under the ProgID Top, whose Top.Fail is already registered,
                // logs a message starting with AddCommand; after it disconnects as closed by the
                // user, exactly one Top.Fail is still registered.
                var again = new RuleAddIn();
                ((IDTExtensibility2)again).OnConnection(ComProxy.Wrap(host.Dte), ext_ConnectMode.ext_cm_AfterStartup, ComProxy.Wrap(new VSHost.AddIn("Top")), ref custom);
                Assert.Contains(memory.GetEvents(), e => e.RenderedMessage.StartsWith("AddCommand"));
                ((IDTExtensibility2)again).OnDisconnection(ext_DisconnectMode.ext_dm_UserClosed, ref custom);
                Assert.Single(host.Dte.Commands.List, c => c.Name == "Top.Fail");

                // A popup that cannot be made leaves its commands registered without a button.
                File.WriteAllText(RuleAddIn.Xml, "<Menu Name='BrokenMenu'><Command Name='FailingCommand' /></Menu>");
                ((IDTExtensibility2)new RuleAddIn()).OnConnection(ComProxy.Wrap(host.Dte), ext_ConnectMode.ext_cm_AfterStartup, ComProxy.Wrap(new VSHost.AddIn("Broken")), ref custom);
                // The command still carries the Broken ProgID as its prefix.
                Assert.Single(host.Dte.Commands.List, c => c.Name == "Broken.Fail");

                // An Align value such as Middle makes OnConnection throw
                // ArgumentOutOfRangeException.
                File.WriteAllText(RuleAddIn.Xml, "<Menu Name='RuleMenu' Align='Middle' />");
                Assert.Throws<ArgumentOutOfRangeException>(() => ((IDTExtensibility2)new RuleAddIn()).OnConnection(ComProxy.Wrap(host.Dte), ext_ConnectMode.ext_cm_AfterStartup, ComProxy.Wrap(new VSHost.AddIn("Bad")), ref custom));
            }
        }

        [Fact]
        public void UnloadRemovesCommandsBarAndPopup()
        {
            using (var solution = new Started("Shop", "Shop.sln").Start())
            {
                var host = solution.Host;
                // Host shutdown must remove every command, the popup under Tools and any command
                // bar named after the ProgID.
                host.Disconnect();
                Assert.Empty(host.Dte.Commands.List);
                Assert.Equal("Tools\n", MenuOf(host));
                Assert.DoesNotContain(((CommandBars)host.Dte.CommandBars).All(), b => b.Name.StartsWith("VSTools.VSToolsAddIn"));
            }
        }
    }
}
