namespace VS.AddIn.Interfaces
{
    /// <summary>
    /// A popup menu; its children are built beneath it.
    /// </summary>
    public interface IApplicationMenu : IApplicationMenuItem
    {
    }
}
