// Stand-in for Visual Studio: its command bars (a MenuBar holding a Tools popup) and its named
// commands, as plain models handed to the add-in through ComProxy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

namespace VSHost
{
    public class CommandBars
    {
        public CommandBars()
        {
            MenuBar = new CommandBar("MenuBar", null);
            var tools = MenuBar.Controls.Add(MsoControlType.msoControlPopup, null, null, null, null);
            tools.Caption = "Tools";
            tools.CommandBar.Name = "Tools";
        }

        public string[] ComNames
        {
            get { return new[] { "CommandBars", "_CommandBars", "IEnumerable" }; }
        }

        public CommandBar MenuBar { get; private set; }

        /// <summary>
        /// Every bar: the menu bar and, depth first, the bars of its popups.
        /// </summary>
        public IEnumerable<CommandBar> All()
        {
            return new[] { MenuBar }.Concat(MenuBar.Descendants());
        }

        /// <summary>
        /// Index is cast to string, so a number fails here with an InvalidCastException, whereas
        /// Office's CommandBars also accepts a 1-based index.
        /// </summary>
        public CommandBar get_Item(object Index)
        {
            var bar = All().FirstOrDefault(b => b.Name == (string)Index);
            if (bar == null)
                throw new ArgumentException("No command bar named " + Index);
            return bar;
        }

        public IEnumerator GetEnumerator()
        {
            return All().ToList().GetEnumerator();
        }
    }

    public class CommandBar
    {
        public CommandBar(string name, CommandBarControl popup)
        {
            Name = name;
            Popup = popup;
            Controls = new CommandBarControls(this);
        }

        public string[] ComNames
        {
            get { return new[] { "CommandBar" }; }
        }

        public string Name { get; set; }
        public CommandBarControl Popup { get; private set; }
        public CommandBarControls Controls { get; private set; }

        public IEnumerable<CommandBar> Descendants()
        {
            return Controls.List.Where(c => c.CommandBar != null).SelectMany(c => new[] { c.CommandBar }.Concat(c.CommandBar.Descendants()));
        }

        /// <summary>
        /// A popup's bar goes with its popup.
        /// </summary>
        public void Delete()
        {
            if (Popup == null)
                throw new InvalidOperationException("The menu bar cannot be deleted.");
            Popup.Delete(null);
        }
    }

    public class CommandBarControls
    {
        public readonly List<CommandBarControl> List = new List<CommandBarControl>();
        readonly CommandBar _Bar;

        public CommandBarControls(CommandBar bar)
        {
            _Bar = bar;
        }

        public string[] ComNames
        {
            get { return new[] { "CommandBarControls", "IEnumerable" }; }
        }

        public int Count
        {
            get { return List.Count; }
        }

        public CommandBarControl get_Item(object Index)
        {
            var control = Index is string ? List.FirstOrDefault(c => c.Caption == (string)Index) : List.ElementAtOrDefault(Convert.ToInt32(Index) - 1);
            if (control == null)
                throw new ArgumentException("No control " + Index);
            return control;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }

        /// <summary>
        /// Before is the 1-based position of the new control; missing or past the end appends.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            // Only a popup Type is told apart from the rest, and Id, Parameter and Temporary are
            // ignored. In Office, an Id other than 1 adds that built-in control, and temporary
            // controls are deleted when the application closes.
            var popup = Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup;
            return Insert(new CommandBarControl(_Bar, popup), Before);
        }

        public CommandBarControl Insert(CommandBarControl control, object before)
        {
            var index = before is int ? Math.Max(0, Math.Min((int)before - 1, List.Count)) : List.Count;
            List.Insert(index, control);
            return control;
        }
    }

    public class CommandBarControl
    {
        public CommandBarControl(CommandBar parent, bool popup)
        {
            Parent = parent;
            Visible = true;
            Caption = "";
            Parameter = "";
            if (popup)
                CommandBar = new CommandBar("", this);
        }

        public string[] ComNames
        {
            get { return new[] { CommandBar != null ? "CommandBarPopup" : "CommandBarButton", "CommandBarControl" }; }
        }

        public CommandBar Parent { get; private set; }
        public CommandBar CommandBar { get; private set; }

        public CommandBarControls Controls
        {
            get { return CommandBar.Controls; }
        }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public string Parameter { get; set; }

        /// <summary>
        /// Temporary is ignored, so the control is removed for good, whereas Office with True
        /// removes it only for the current session.
        /// </summary>
        public void Delete(object Temporary)
        {
            Parent.Controls.List.Remove(this);
        }
    }

    public class Commands : ComCollection
    {
        public readonly List<Command> List;

        public Commands()
            : this(new List<Command>())
        {
        }

        Commands(List<Command> list)
            : base(list, "Commands", "Commands2")
        {
            List = list;
        }

        /// <summary>
        /// The command is named after the add-in's ProgID; a taken name is refused.
        /// </summary>
        public Command AddNamedCommand2(object AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, object Bitmap, ref object[] ContextUIGUIDs, int vsCommandStatusValue, int CommandStyleFlags, vsCommandControlType ControlType)
        {
            // Bitmap, ContextUIGUIDs, the status and style values and ControlType are ignored
            // here, whereas Visual Studio uses Bitmap as the command's icon.
            var name = ((AddIn)AddInInstance).ProgID + "." + Name;
            if (List.Any(c => c.Name == name))
                throw new ArgumentException("A command named " + name + " already exists.");
            var command = new Command(this, name, ButtonText, Tooltip);
            List.Add(command);
            return command;
        }
    }

    public class Command
    {
        readonly Commands _Commands;
        readonly List<CommandBarControl> _Buttons = new List<CommandBarControl>();

        public Command(Commands commands, string name, string buttonText, string tooltip)
        {
            _Commands = commands;
            Name = name;
            ButtonText = buttonText;
            Tooltip = tooltip;
        }

        public string[] ComNames
        {
            get { return new[] { "Command" }; }
        }

        public string Name { get; private set; }
        public string ButtonText { get; private set; }
        public string Tooltip { get; private set; }

        public CommandBarControl AddControl(object Owner, int Position)
        {
            var bar = (CommandBar)Owner;
            var button = bar.Controls.Insert(new CommandBarControl(bar, false) { Caption = ButtonText }, Position);
            _Buttons.Add(button);
            return button;
        }

        public void Delete()
        {
            _Commands.List.Remove(this);
            foreach (var button in _Buttons)
                button.Delete(null);
        }
    }
}
