namespace VS.AddIn.Interfaces
{
    /// <summary>
    /// An add-in that MenuLoader builds a Tools menu for from its commands XML file.
    /// </summary>
    public interface IAddIn
    {
        string Name { get; }
        string CommandsXmlFile { get; }
    }
}
