/*
 * Holds the state shared by menu items: the automation root they act through, their names and
 * flags, and an Execute that does nothing unless overridden.
 */
using EnvDTE80;

namespace VS.AddIn
{
    public abstract partial class ApplicationMenuItem
    {
        protected readonly DTE2 _Application;

        public abstract string Name { get; }

        public abstract string DisplayName { get; }

        public virtual string ToolTip
        {
            // Unless a subclass overrides ToolTip, it is the same text as DisplayName.
            get { return DisplayName; }
        }

        public virtual bool Visible { get; protected set; }

        public virtual bool Enabled { get; protected set; }

        public virtual void Execute()
        {
        }
    }
}
