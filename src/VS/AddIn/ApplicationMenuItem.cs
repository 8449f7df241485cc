using VS.AddIn.Interfaces;
using EnvDTE;
using EnvDTE80;

namespace VS.AddIn
{
    public abstract partial class ApplicationMenuItem : IApplicationMenuItem
    {
        protected ApplicationMenuItem(DTE2 application)
        {
            _Application = application;

            Visible = true;
            Enabled = true;
        }


        /// <summary>
        /// This method can be overridden to manipulate the values sent to the command's QueryStatus method.
        /// </summary>
        public virtual vsCommandStatus QueryStatus()
        {
            // Supported is always set; Enabled adds enabled and a hidden item adds invisible, so a
            // hidden item can still be enabled.
            var status =  vsCommandStatus.vsCommandStatusSupported ;
            if (Enabled)
            {
                status = status | vsCommandStatus.vsCommandStatusEnabled;
            }
            if(!Visible)
            {
                status = status | vsCommandStatus.vsCommandStatusInvisible;
            }
            return status;
        }

    }
}
