using EnvDTE;

namespace VS.AddIn.Interfaces
{
    /// <summary>
    /// A menu or command named in the commands XML file.
    /// </summary>
    public interface IApplicationMenuItem
    {
        string Name { get; }
        string DisplayName { get; }
        bool Visible { get; }
        bool Enabled { get; }
        vsCommandStatus QueryStatus();
    }
}
