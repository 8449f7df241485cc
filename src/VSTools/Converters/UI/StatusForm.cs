/*
 * Shows two progress bars, one overall and one for the current project, which the caller drives:
 * reset a bar with its maximum, then step it once per finished unit. The Cancel button only raises
 * OnCancel, and stopping the work is up to its subscribers.
 */
using System;
using System.Windows.Forms;

namespace VSTools.Converters.UI
{
    public partial class StatusForm : Form
    {
        public event EventHandler OnCancel;
        
        public StatusForm()
        {
            InitializeComponent();
        }

        public void ResetOverallStatus(int maximum)
        {
            OverallProgressBar.Step = 1;
            // Value is zeroed before the range is set, so it stays within any new range;
            // ProgressBar throws if maximum is negative.
            OverallProgressBar.Value = 0;
            OverallProgressBar.Minimum = 0;
            OverallProgressBar.Maximum = maximum;
        }

        public void ResetProjectStatus(int maximum)
        {
            ProjectProgressBar.Step = 1;
            ProjectProgressBar.Value = 0;
            ProjectProgressBar.Minimum = 0;
            ProjectProgressBar.Maximum = maximum;
        }

        public void StepOverall()
        {
            // PerformStep adds Step, which is 1, and Value stops at Maximum, so extra steps leave
            // the bar full.
            OverallProgressBar.PerformStep();
        }

        public void StepProject()
        {
            ProjectProgressBar.PerformStep();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            var handler = OnCancel;
            if (handler != null)
                handler(this, e);
        }
    }
}
