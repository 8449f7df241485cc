/*
 * Reads a menu definition from an XML file and turns it into Visual Studio popup menus and named
 * commands under the Tools menu, then removes them again on request. Load either uses the one
 * IAddIn it was given or scans every DLL in its directory for concrete IAddIn classes and creates
 * them. For each add-in it parses the XML into a MenuItem tree and walks it with BuildMenu,
 * matching each node's Name to a class name in the add-in's assembly. The created commands are
 * kept per add-in, and the command objects go to AppCommands, which Connect uses for dispatch.
 * Remove relies on those records and on name prefixes built from ProgID and add-in name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using VS.Logging;
using System.Linq;
using VS.AddIn.Interfaces;
using System.Xml;

namespace VS.AddIn
{
    /// <summary>
    /// Creates a menu for an VS.AddIn.Interfaces.IAddIn in the Tools menu of Visual Studio.
    /// </summary>
    internal class MenuLoader
    {
        private readonly DTE2 _Application;
        private readonly EnvDTE.AddIn _AddInInstance;
        /// <summary>
        /// One top-level menu object per add-in, filled by Load; Remove iterates these keys, so an
        /// add-in missing here is never cleaned up.
        /// </summary>
        private readonly Dictionary<IAddIn, IApplicationMenu> _AddInMenus = new Dictionary<IAddIn, IApplicationMenu>();
        /// <summary>
        /// Host Command objects per add-in, which RemoveCommands deletes; each list is created
        /// before its menu is built so that AddCommand can append to it.
        /// </summary>
        private readonly Dictionary<IAddIn, List<Command>> _AddInCommands = new Dictionary<IAddIn, List<Command>>();
        private IEnumerable<IAddIn> _AddIns = new List<IAddIn>();
        private readonly String _AssemblyLocation;
        /// <summary>
        /// When set, Load uses only this add-in instead of scanning the directory.
        /// </summary>
        private readonly IAddIn _AddIn;

        public MenuLoader(DTE2 application, EnvDTE.AddIn addInInstance)
        {
            _Application = application;
            _AddInInstance = addInInstance;

            // All XML and DLL lookups are relative to this directory, so construction stops if it
            // cannot be determined.
            _AssemblyLocation = Path.GetDirectoryName(GetType().Assembly.Location);
            if (_AssemblyLocation == null)
            {
                throw new ApplicationException("Unable to determine assembly location.");
            }
            AppCommands = new List<IApplicationCommand>();
        }

        public MenuLoader(DTE2 application, EnvDTE.AddIn addInInstance, IAddIn addIn)
            : this(application, addInInstance)
        {
            if (addIn == null)
            {
                throw new ArgumentNullException("addIn", "The addIn parameter can not be null.");
            }
            _AddIn = addIn;
        }

        /// <summary>
        /// Filled by BuildMenu; Load clears the two dictionaries but not this list.
        /// </summary>
        public List<IApplicationCommand> AppCommands { get; private set; }

        public void Load()
        {
            // Cleared so that the Add calls below do not throw on duplicate keys when Load runs
            // again.
            _AddInMenus.Clear();
            _AddInCommands.Clear();
            if (_AddIn == null)
            {
                var addIns = GetAddIns();
                _AddIns = LoadAddInInstances(addIns);
            }
            else
            {
                _AddIns = new List<IAddIn> { _AddIn };
            }

            foreach (var addIn in _AddIns)
            {
                _AddInCommands.Add(addIn, new List<Command>());
                // LoadMenu returns null when the XML has no root Menu element; BuildMenu then
                // returns null too, yet the add-in is still added as a key so that Remove still
                // processes it.
                var menu = LoadMenu(addIn);
                var add = InstallMenu(addIn, menu);
                _AddInMenus.Add(addIn, add);
            }
        }

        /// <summary>
        /// Remove all commands from the object model.
        /// </summary>
        public void Remove()
        {
            foreach (var appMenu in _AddInMenus)
            {
                RemoveCommands(appMenu.Key);
                RemoveMenus(appMenu.Key);
                RemoveCommandBarControls(appMenu.Key);
            }
        }

        private CommandBarPopup GetToolsMenu()
        {
            // Looks up the bar named "MenuBar" and its "Tools" control; the cast throws if that
            // control is not a popup.
            var cbMenu = ((CommandBars)_Application.CommandBars)["MenuBar"];
            return (CommandBarPopup)cbMenu.Controls["Tools"];
        }

        private IApplicationMenu InstallMenu(IAddIn addIn, MenuItem menu)
        {
            // Only the add-in's own assembly is searched, so its menu and command classes must be
            // defined there.
            Type[] types = addIn.GetType().Assembly.GetTypes();
            var filteredTypes = FilterTypes(types, typeof(IApplicationMenu),
                                                   typeof(IApplicationCommand));
            
            var addInMenu = BuildMenu(addIn, filteredTypes, menu, GetToolsMenu().CommandBar);
            return addInMenu;
        }

        /// <summary>
        /// Builds the menu and sub-menus.
        /// </summary>
        /// <remarks>
        /// This won't work well with duplicate classnames that have different namespaces.
        /// </remarks>
        /// <param name="filteredTypes">A collection of filtered classes where the classname is the item's name in the commands.xml file.</param>
        /// <param name="menu">The menu configuration item from the commands.xml file.</param>
        /// <param name="parent">The parent commandbar.</param>
        private IApplicationMenu BuildMenu(IAddIn addIn, Dictionary<string, Type> filteredTypes, MenuItem menu,
                                           CommandBar parent)
        {
            // A missing menu, or an XML name with no matching class, is skipped silently, together
            // with all its children.
            if (menu == null || !filteredTypes.ContainsKey(menu.Name))
            {
                return null;
            }

            var commandType = filteredTypes[menu.Name];

            if (menu.MenuItemType == MenuItemTypeEnum.Command)
            {
                var command = (IApplicationCommand)Activator.CreateInstance(commandType, _Application);
                // Count + 1 appends after existing controls, e.g. a bar with 3 controls gives
                // position 4; without a parent, 1 is passed but AddCommand places no control.
                AddCommand(addIn, command, parent, parent != null ? parent.Controls.Count + 1 : 1);
                AppCommands.Add(command);
            }
            else
            {
                var popupMenu = (IApplicationMenu)Activator.CreateInstance(commandType, _Application);
                // AddMenu returns null on failure, and the children are still built under that
                // null parent: their commands are registered without a control, and nested popups
                // fail inside AddMenu's catch.
                var popupParent = AddMenu(addIn, popupMenu, parent, menu.Alignment);
                foreach (var item in menu.Children)
                {
                    BuildMenu(addIn, filteredTypes, item, popupParent);
                }
                // Only menu nodes return their object, so the value stored per add-in is the root
                // popup menu or null.
                return popupMenu;
            }
            return null;
        }

        private CommandBar AddMenu(IAddIn addIn, IApplicationMenu applicationMenu, CommandBar parent, MenuItemAlignEnum alignment)
        {
            try
            {
                // Top inserts at position 1; Bottom appends, e.g. 20 existing controls give
                // position 21. The final true requests a temporary control.
                var popup = (CommandBarPopup)parent.Controls.Add(
                    MsoControlType.msoControlPopup,
                    Type.Missing,
                    Type.Missing,
                    alignment == MenuItemAlignEnum.Top ? 1 : parent.Controls.Count + 1,
                    true);

                // Bar name and Parameter both take the form "ProgID.AddInName.MenuName";
                // RemoveMenus matches bar names and RemoveCommandBarControls matches Parameters
                // against the prefix "ProgID.AddInName".
                popup.CommandBar.Name = String.Format("{0}.{1}", GetFullAddInName(addIn), applicationMenu.Name);
                popup.Caption = applicationMenu.DisplayName;
                popup.Visible = true;
                popup.Parameter = String.Format("{0}.{1}", GetFullAddInName(addIn), applicationMenu.Name);

                return popup.CommandBar;
            }
            catch (Exception ex)
            {
                Logger.LogError("AddMenu2->Exception: " + ex.Message);
            }
            return null;
        }

        private void AddCommand(IAddIn addIn, IApplicationCommand applicationCommand, CommandBar parent, int position)
        {
            object[] contextGUIDS = new object[] { };

            try
            {
                Commands2 commands = (Commands2)_Application.Commands;

                // The two status flags are distinct bits, so adding them as integers gives the
                // same value as combining them with OR.
                Command command = commands.AddNamedCommand2(_AddInInstance,
                                                            applicationCommand.Name,
                                                            applicationCommand.DisplayName,
                                                            applicationCommand.ToolTip,
                                                            true,
                                                            59,
                                                            ref contextGUIDS,
                                                            (int)vsCommandStatus.vsCommandStatusSupported +
                                                            (int)vsCommandStatus.vsCommandStatusEnabled,
                                                            (int)vsCommandStyle.vsCommandStylePictAndText,
                                                            vsCommandControlType.vsCommandControlTypeButton);

                // A command is placed on a bar only when both the command and its parent bar
                // exist; otherwise it is only registered.
                if (command != null && parent != null)
                {
                    command.AddControl(parent, position);
                }

                _AddInCommands[addIn].Add(command);
            }
            catch (ArgumentException argEx)
            {
                Logger.LogError("AddCommand: ", argEx);
            }
        }

        /// <summary>
        /// Builds a map keyed by simple class name for every type implementing any of the given
        /// interfaces, abstract ones included. If two classes share a name in different namespaces,
        /// the first one returned by GetTypes wins. The break leaves only the filter loop; the
        /// ContainsKey check keeps a class that implements both interfaces from being added twice.
        /// </summary>
        private static Dictionary<string, Type> FilterTypes(Type[] types, params Type[] typeFilter)
        {
            var filtered = new Dictionary<String, Type>();
            foreach (var tp in types)
            {
                var interfaces = tp.GetInterfaces();
                foreach (var type in interfaces)
                {
                    foreach (var iType in typeFilter)
                    {
                        if (type == iType)
                        {
                            if (filtered.ContainsKey(tp.Name))
                            {
                                break;
                            }
                            filtered.Add(tp.Name, tp);
                            break;
                        }
                    }
                }
            }
            return filtered;
        }

        private MenuItem LoadMenu(IAddIn addininstance)
        {
            // The file name comes from the add-in, "Commands.xml" by default in AddInBase, and is
            // resolved against this loader's directory; a missing or malformed file throws from
            // doc.Load, outside any catch.
            var commandsFile = Path.Combine(_AssemblyLocation, addininstance.CommandsXmlFile);

            var doc = new XmlDocument();
            doc.Load(commandsFile);

            XmlElement rootMenu;
            try
            {
                // The document indexer returns the first child element named "Menu", so the root
                // element itself must be Menu or the result is null.
                rootMenu = doc["Menu"];
            }
            catch (Exception ex)
            {
                Logger.LogError("No root menu found. Exception: ", ex.Message);
                return null;
            }

            if (rootMenu == null)
            {
                return null;
            }

            var menuName = rootMenu.GetAttribute("Name");

            MenuItemAlignEnum menuAlign;
            // A missing Align is treated as "Bottom". Parsing ignores case, so "top" works, and it
            // also accepts numeric text: "5" parses and, not being Top, behaves as Bottom. Any
            // other text throws.
            if(!Enum.TryParse(rootMenu.HasAttribute("Align") ? rootMenu.GetAttribute("Align") : MenuItemAlignEnum.Bottom.ToString(), true, out menuAlign))
            {
                throw new ArgumentOutOfRangeException("Align", "The Align attribute of the Menu is invalid.");
            }

            // Only the root menu reads Align; nested menus built by LoadChildren keep the Bottom
            // default.
            return new MenuItem(menuName, menuAlign, MenuItemTypeEnum.Menu, LoadChildren(rootMenu));
        }

        /// <summary>
        /// Used only for the root element; the recursive call passes an XmlNode and so reaches the
        /// overload below. Nodes with no attributes, such as text or comments, and elements without
        /// a Name are skipped, and element names other than Menu and Command are ignored.
        /// </summary>
        private static List<MenuItem> LoadChildren(XmlElement menu)
        {
            var children = new List<MenuItem>();
            foreach (XmlNode item in menu.ChildNodes)
            {
                if (item.Attributes != null)
                {
                    var nameAttr = item.Attributes["Name"];
                    if (nameAttr != null)
                    {
                        var name = nameAttr.Value;
                        if (item.Name == "Menu")
                        {
                            children.Add(new MenuItem(name, MenuItemTypeEnum.Menu, LoadChildren(item)));
                        }
                        else if (item.Name == "Command")
                        {
                            children.Add(new MenuItem(name, MenuItemTypeEnum.Command, null));
                        }
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// Same parsing as the element overload and used for every nested level; a Command node
        /// gets a null child list.
        /// </summary>
        private static List<MenuItem> LoadChildren(XmlNode menu)
        {
            var children = new List<MenuItem>();
            foreach (XmlNode item in menu.ChildNodes)
            {
                if (item.Attributes != null)
                {
                    var nameAttr = item.Attributes["Name"];
                    if (nameAttr != null)
                    {
                        var name = nameAttr.Value;
                        if (item.Name == "Menu")
                        {
                            children.Add(new MenuItem(name, MenuItemTypeEnum.Menu, LoadChildren(item)));
                        }
                        else if (item.Name == "Command")
                        {
                            children.Add(new MenuItem(name, MenuItemTypeEnum.Command, null));
                        }
                    }
                }
            }
            return children;
        }

        private static IEnumerable<IAddIn> LoadAddInInstances(IEnumerable<Type> addins)
        {
            // Each type needs a public parameterless constructor; exceptions from creation are not
            // caught and propagate out of Load.
            return addins.Select(addin => (IAddIn)Activator.CreateInstance(addin)).ToList();
        }

        /// <summary>
        /// Finds classes that implement VS.AddIn.Interfaces.IAddIn in the
        /// directory of this assembly.
        /// </summary>
        private IEnumerable<Type> GetAddIns()
        {
            var d = new DirectoryInfo(_AssemblyLocation);
            // Every DLL in the folder is tried, this assembly included; a file that fails to load
            // or to list its types is logged and skipped.
            var files = d.GetFiles("*.dll");

            var list = new List<Type>();

            foreach (var file in files)
            {
                try
                {
                    var assembly = Assembly.LoadFrom(Path.Combine(d.FullName, file.Name));
                    var types = assembly.GetTypes();

                    // GetInterfaces includes inherited interfaces, so a class whose base
                    // implements IAddIn is found too, while abstract classes are excluded.
                    list.AddRange(from type in types
                                  where type.IsClass && !type.IsAbstract
                                  from interfaceType in type.GetInterfaces()
                                  where interfaceType == typeof(IAddIn)
                                  select type);

                }
                catch (Exception ex)
                {
                    Logger.LogError("GetAddIns: ", ex);
                }
            }
            return list;
        }

        private string GetFullAddInName(IAddIn addIn)
        {
            return String.Format("{0}.{1}", _AddInInstance.ProgID, addIn.Name);
        }

        /// <summary>
        /// Removes the commands in the IDE that are in this AddIn.
        /// </summary>
        private void RemoveCommands(IAddIn addIn)
        {
            try
            {
                // A missing key throws here and is logged by the outer catch.
                IList<Command> appCommands = _AddInCommands[addIn];
                foreach (Command command in appCommands)
                {
                    var cname = command.Name;
                    // Each deletion has its own try so one failing command does not stop the rest.
                    try
                    {
                        command.Delete();
                        Logger.LogDebug("RemoveCommands(): Command.Delete(): Successfully deleted command " + cname);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError("RemoveCommands(): Command.Delete(): Unable to delete command " + cname + ", Exception: " + e.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("RemoveCommands->Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Remvoe any menus that belong to this AddIn.
        /// </summary>
        private void RemoveMenus(IAddIn addIn)
        {
            CommandBars commandBars;
            try
            {
                commandBars = (CommandBars)_Application.CommandBars;
                var commandBarsEnum = commandBars.GetEnumerator();
                while (commandBarsEnum.MoveNext())
                {
                    var cb = (CommandBar)commandBarsEnum.Current;
                    var cName = cb.Name;
                    
                    // The loop breaks after the first matching bar, whether or not deletion
                    // succeeds, so at most one command bar is deleted per call.
                    if (cName.StartsWith(GetFullAddInName(addIn)))
                    {
                        try
                        {
                            cb.Delete();
                            Logger.LogDebug("RemoveOldCommands(): Command.Delete(): Successfully deleted command " + cName);
                            break;
                        }
                        catch (Exception e)
                        {
                            Logger.LogError("RemoveOldCommands(): Command.Delete(): Unable to delete command " + cName + ", Exception: " + e.Message);
                            break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("RemoveOldComands->Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes any menu items that belong to this AddIn.
        /// </summary>
        private void RemoveCommandBarControls(IAddIn addIn)
        {
            // Matches are collected first and deleted afterwards so the Controls collection is not
            // changed while it is being enumerated.
            IList<CommandBarControl> appCommandBarControls = new List<CommandBarControl>();
            foreach (CommandBarControl control in GetToolsMenu().Controls)
            {
                if (control is CommandBarPopup)
                {
                    var commandBarpopup = (CommandBarPopup)control;
                    var popupParam = commandBarpopup.Parameter;
                    if (popupParam.StartsWith(GetFullAddInName(addIn)))
                    {
                        appCommandBarControls.Add(control);
                    }
                }
            }
            foreach(var controlToRemove in appCommandBarControls)
            {
                controlToRemove.Delete();
            }
        }
    }
}
