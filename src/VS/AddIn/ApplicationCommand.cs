using VS.AddIn.Interfaces;
using EnvDTE;
using EnvDTE80;

namespace VS.AddIn
{
    /// <summary>
    /// An abstract implimentation of Application Command.
    /// </summary>
    public abstract class ApplicationCommand : ApplicationMenuItem, IApplicationCommand
    {
        protected ApplicationCommand(DTE2 application)
            : base(application)
        {

        }
    }
}
