// Stand-in for Visual Studio: the host program. It opens a solution and documents, creates the
// add-in's Connect class, connects it, prints the Tools menu and each command's status, runs the
// named commands through QueryStatus and Exec, and disconnects it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;

namespace VSHost
{
    public class Host
    {
        Array _Custom = new object[0];

        public Host(string solution, IEnumerable<string> open, string addIn = "VSTools.VSToolsAddIn", bool afterStartup = false)
        {
            Dte = new Dte();
            Dte.Solution.Open(solution);
            foreach (var file in open)
                Dte.OpenFile(file);
            AddIn = new AddIn(addIn);
            Connect = Activator.CreateInstance(FindType(addIn));
            // Handed out as the add-in's own view of the DTE, as the declared type of the call: the
            // first assembly along the add-in class's base types that declares one.
            Type dte2 = null;
            for (var type = Connect.GetType(); dte2 == null && type != null; type = type.BaseType)
                dte2 = type.Assembly.GetType("EnvDTE80.DTE2");
            // Once connected, the add-in gets OnStartupComplete here in both modes, whereas Visual
            // Studio sends it only to add-ins loaded at startup and not to one connected with
            // ext_cm_AfterStartup.
            var application = ComProxy.Wrap(Dte, dte2 ?? typeof(EnvDTE80.DTE2));
            ((IDTExtensibility2)Connect).OnConnection(application, afterStartup ? ext_ConnectMode.ext_cm_AfterStartup : ext_ConnectMode.ext_cm_Startup, ComProxy.Wrap(AddIn), ref _Custom);
            ((IDTExtensibility2)Connect).OnStartupComplete(ref _Custom);
        }

        public Dte Dte { get; private set; }
        public AddIn AddIn { get; private set; }
        public object Connect { get; private set; }

        static Type FindType(string name)
        {
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    var type = Assembly.LoadFrom(file).GetType(name);
                    if (type != null)
                        return type;
                }
                catch (BadImageFormatException)
                {
                }
            }
            throw new ArgumentException("No add-in class " + name + " beside the host.");
        }

        public string FullName(string command)
        {
            return command.StartsWith(AddIn.ProgID + ".") ? command : AddIn.ProgID + "." + command;
        }

        public vsCommandStatus Status(string command, vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported)
        {
            object text = null;
            ((IDTCommandTarget)Connect).QueryStatus(FullName(command), vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            return status;
        }

        public bool Exec(string command)
        {
            object input = null, output = null;
            var handled = false;
            ((IDTCommandTarget)Connect).Exec(FullName(command), vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
            return handled;
        }

        /// <summary>
        /// Work the add-in starts on its own thread (the converter) runs within an undo context or
        /// shows windows; the host waits until neither has been seen for a while.
        /// </summary>
        public void WaitForAddIn()
        {
            for (int quiet = 0; quiet < 10; )
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
                quiet = Dte.UndoContext.IsOpen || Application.OpenForms.Count > 0 ? 0 : quiet + 1;
            }
        }

        /// <summary>
        /// Host shutdown here is OnDisconnection alone, whereas Visual Studio first calls
        /// OnBeginShutdown on the add-in.
        /// </summary>
        public void Disconnect()
        {
            ((IDTExtensibility2)Connect).OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref _Custom);
        }

        public void PrintMenu(TextWriter output)
        {
            output.WriteLine("Tools");
            Print(output, ((CommandBars)Dte.CommandBars).get_Item("Tools"), "  ");
        }

        static void Print(TextWriter output, CommandBar bar, string indent)
        {
            foreach (var control in bar.Controls.List)
            {
                output.WriteLine(indent + control.Caption);
                if (control.CommandBar != null)
                    Print(output, control.CommandBar, indent + "  ");
            }
        }

        public void PrintCommands(TextWriter output)
        {
            foreach (var command in Dte.Commands.List)
                output.WriteLine("{0}: {1}", command.Name, Describe(Status(command.Name)));
        }

        public static string Describe(vsCommandStatus status)
        {
            var names = Enum.GetValues(typeof(vsCommandStatus)).Cast<vsCommandStatus>().Where(s => s != 0 && (status & s) == s).Select(s => s.ToString().Replace("vsCommandStatus", ""));
            return status == 0 ? "Unsupported" : string.Join(", ", names);
        }

        /// <summary>
        /// VSHost solution.sln [--addin Class] [--after-startup] [--open file]... [--exec Command]...
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: VSHost.exe solution.sln [--addin Class] [--after-startup] [--open file]... [--exec Command]...");
                return 2;
            }
            var open = new List<string>();
            var exec = new List<string>();
            var addIn = "VSTools.VSToolsAddIn";
            var after = false;
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--open") open.Add(args[++i]);
                else if (args[i] == "--exec") exec.Add(args[++i]);
                else if (args[i] == "--addin") addIn = args[++i];
                else if (args[i] == "--after-startup") after = true;
            }
            var host = new Host(args[0], open, addIn, after);
            host.PrintMenu(Console.Out);
            host.PrintCommands(Console.Out);
            foreach (var command in exec)
            {
                Console.WriteLine("Exec {0}: status {1}", host.FullName(command), Describe(host.Status(command)));
                Console.WriteLine("Exec {0}: handled {1}", host.FullName(command), host.Exec(command));
                host.WaitForAddIn();
            }
            host.Disconnect();
            Console.WriteLine("Disconnected");
            host.PrintMenu(Console.Out);
            host.PrintCommands(Console.Out);
            return 0;
        }
    }
}
