using VS.AddIn.Interfaces;

namespace VS.AddIn
{
    /// <summary>
    /// The Connect class of the addin project template will extend this class.
    /// </summary>
    public abstract class AddInBase : Connect, IAddIn
    {
        /// <summary>
        /// Prefix of every menu bar name and popup Parameter, which removal matches by StartsWith.
        /// </summary>
        public abstract string Name { get; }
        /// <summary>
        /// Resolved relative to the add-in assembly's folder, not the working directory.
        /// </summary>
        public virtual string CommandsXmlFile
        {
            get
            {
                return "Commands.xml";
            }
        }
    }
}
