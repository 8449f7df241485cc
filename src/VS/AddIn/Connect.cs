/*
 * Connects the Visual Studio add-in host to a set of command objects. The constructor sets up
 * logging and global exception handlers. OnConnection builds a MenuLoader and, when the host
 * connects at or after startup, loads the menus and keeps the resulting command list. The host
 * then calls QueryStatus and Exec with full command names; both look for a command whose
 * "ProgID.Name" equals that name and forward the call to it. OnDisconnection hands removal to the
 * same MenuLoader, so OnConnection must have run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using VS.AddIn.Interfaces;
using VS.Logging;

namespace VS.AddIn
{
    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        /// <summary>
        /// Host objects cast from the OnConnection arguments; they stay null until the host
        /// connects, and derived classes can also reach them.
        /// </summary>
        protected DTE2 _ApplicationObject;
        protected EnvDTE.AddIn _AddInInstance;

        /// <summary>
        /// These are the commands for sub-menus in the Tools menu.
        /// </summary>
        private List<IApplicationCommand> _AppCommands;

        /// <summary>
        /// Created anew on every OnConnection and used again by OnDisconnection to undo what it
        /// installed.
        /// </summary>
        private MenuLoader _MenuLoader;

        /// <summary>
        /// Non-null only when a derived class also implements IAddIn, as AddInBase does; a null
        /// value makes MenuLoader scan for add-ins instead of loading just this one.
        /// </summary>
        private readonly IAddIn _SelfAsAddIn;

        public Connect()
        {
            _SelfAsAddIn = this as IAddIn;

            // set up our logger
            string configFileName = GetType().Assembly.Location + ".config";

            // The config path is the assembly's full file path with ".config" appended, e.g.
            // "X.dll.config"; without that file the logger uses its default setup.
            if (File.Exists(configFileName))
            {
                Logger.Init(new FileInfo(configFileName));
            }
            else
            {
                Logger.Init();
            }

            Logger.LogInfo("Logger Initialized");

            // log all unhandled exceptions
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // Application.ThreadException reports exceptions from Windows Forms message loops,
            // which the AppDomain handler above does not receive.
            Application.ThreadException += ApplicationThreadException;
        }

        #region IDTExtensibility2 Members
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            _ApplicationObject = (DTE2)application;
            _AddInInstance = (EnvDTE.AddIn)addInInst;

            if (_SelfAsAddIn != null)
            {
                _MenuLoader = new MenuLoader(_ApplicationObject, _AddInInstance, _SelfAsAddIn);
            }
            else
            {
                _MenuLoader = new MenuLoader(_ApplicationObject, _AddInInstance);
            }

            // Setup the menu using the definition in Commands.xml
            if (connectMode == ext_ConnectMode.ext_cm_Startup || connectMode == ext_ConnectMode.ext_cm_AfterStartup)
            {
                _MenuLoader.Load();
                _AppCommands = _MenuLoader.AppCommands;
            }
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            // Deletes the commands, popup command bars and Tools-menu controls that the loader
            // recorded during Load.
            _MenuLoader.Remove();
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public virtual void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }
        #endregion

        #region IDTCommandTarget Members
        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            // Status is computed only when no text is requested; for text requests the host's
            // status value is returned unchanged.
            if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
            {
                QueryStatus(commandName, ref status);
            }
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            // Reset first so the host treats the command as unhandled unless Execute finds a
            // match; only default-option executions are dispatched.
            handled = false;
            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                Execute(commandName, ref handled);
            }
        }
        #endregion

        /// <summary>
        /// Executes the commandName.
        /// </summary>
        /// <param name="commandName">The name or GUID of the command.</param>
        /// <param name="handled">Value indicating whether or not the command was handled by the command.</param>
        private void Execute(string commandName, ref bool handled)
        {
            try
            {
                // The match key joins ProgID and command name, e.g. ProgID "MyAddIn.Connect" and
                // Name "Run" give "MyAddIn.Connect.Run".
                IApplicationCommand command = _AppCommands.Find(appCommand =>
                {
                    return String.Format("{0}.{1}", _AddInInstance.ProgID, appCommand.Name) == commandName;
                });
                if (command != null)
                {
                    // Set before running, so a command that throws still counts as handled; its
                    // error is shown in a message box and logged, not rethrown.
                    handled = true;
                    try
                    {
                        command.Execute();
                    }
                    catch (Exception ex)
                    {

                        MessageBox.Show(
                            "An exception occurred during the attempt to run the " + command.Name +
                            " command." + Environment.NewLine + ex.Message,
                            "Exception",
                            MessageBoxButtons.OK
                            );

                        Logger.LogError("Execute: ", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Execute->Exception: ", ex.Message);
            }

        }

        /// <summary>
        /// Queries the status of the IApplicationCommand that is named commandName.
        /// </summary>
        /// <param name="commandName">The name of the IApplicationCommand to query.</param>
        /// <param name="status">The state of the command in the user interface.</param>
        private void QueryStatus(string commandName, ref vsCommandStatus status)
        {
            try
            {
                // Commands have not been loaded yet, so every command is reported as unsupported.
                if (_AppCommands == null)
                {
                    status = vsCommandStatus.vsCommandStatusUnsupported;
                    return;
                }
                
                var appCommand = _AppCommands.Find(cmd =>
                                                       {
                                                           return String.Format("{0}.{1}", _AddInInstance.ProgID, cmd.Name) == commandName;
                                                       });
                if (appCommand != null)
                {
                    status = appCommand.QueryStatus();
                }
                else
                {
                    // An unknown name leaves status as the host passed it.
                    Logger.LogDebug("The command named " + commandName + " was not found.");
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("QueryStatus->Exception: " + ex.Message);
            }

        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionArgs)
        {
            if (unhandledExceptionArgs == null)
                throw new ArgumentNullException("unhandledExceptionArgs");

            // log all unhandled exceptions
            Logger.LogFatal("Unhandled Exception: {0}\n{1}", unhandledExceptionArgs.ExceptionObject.ToString(),
                            unhandledExceptionArgs);

        }

        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs threadExceptionArgs)
        {
            if (threadExceptionArgs == null)
                throw new ArgumentNullException("threadExceptionArgs");

            // log all unhandled exceptions
            Logger.LogFatal("Main Thread Exception: {0}\n{1}", threadExceptionArgs.Exception.Message, threadExceptionArgs.Exception.StackTrace);

        }
    }
}
