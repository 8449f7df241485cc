namespace VS.AddIn.Interfaces
{
    /// <summary>
    /// A named IDE command with a button.
    /// </summary>
    public interface IApplicationCommand : IApplicationMenuItem
    {
        string ToolTip { get; }
        void Execute();
    }
}
