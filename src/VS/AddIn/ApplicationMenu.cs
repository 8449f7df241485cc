using VS.AddIn.Interfaces;
using EnvDTE;
using EnvDTE80;

namespace VS.AddIn
{
    /// <summary>
    /// An abstract implimentation of Application Menu.
    /// </summary>
    public abstract class ApplicationMenu : ApplicationMenuItem, IApplicationMenu 
    {
        protected ApplicationMenu(DTE2 application)
            : base(application)
        {

        }

    }
}
