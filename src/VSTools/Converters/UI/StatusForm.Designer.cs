using System.Windows.Forms;
namespace VSTools.Converters.UI
{
    partial class StatusForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.OverallProgressBar = new System.Windows.Forms.ProgressBar();
            this.CancelButton = new System.Windows.Forms.Button();
            this.ProjectProgressBar = new System.Windows.Forms.ProgressBar();
            this.TotalLabel = new System.Windows.Forms.Label();
            this.ProjectLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // OverallProgressBar
            // 
            this.OverallProgressBar.Location = new System.Drawing.Point(12, 28);
            this.OverallProgressBar.Name = "OverallProgressBar";
            this.OverallProgressBar.Size = new System.Drawing.Size(448, 28);
            this.OverallProgressBar.TabIndex = 0;
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(197, 130);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(75, 23);
            this.CancelButton.TabIndex = 1;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // ProjectProgressBar
            // 
            this.ProjectProgressBar.Location = new System.Drawing.Point(12, 87);
            this.ProjectProgressBar.Name = "ProjectProgressBar";
            this.ProjectProgressBar.Size = new System.Drawing.Size(448, 28);
            this.ProjectProgressBar.TabIndex = 2;
            // 
            // TotalLabel
            // 
            this.TotalLabel.AutoSize = true;
            this.TotalLabel.Location = new System.Drawing.Point(12, 12);
            this.TotalLabel.Name = "TotalLabel";
            this.TotalLabel.Size = new System.Drawing.Size(40, 13);
            this.TotalLabel.TabIndex = 3;
            this.TotalLabel.Text = "Overall";
            // 
            // ProjectLabel
            // 
            this.ProjectLabel.AutoSize = true;
            this.ProjectLabel.Location = new System.Drawing.Point(12, 71);
            this.ProjectLabel.Name = "ProjectLabel";
            this.ProjectLabel.Size = new System.Drawing.Size(40, 13);
            this.ProjectLabel.TabIndex = 4;
            this.ProjectLabel.Text = "Project";
            // 
            // StatusForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(472, 165);
            this.ControlBox = false;
            this.Controls.Add(this.ProjectLabel);
            this.Controls.Add(this.TotalLabel);
            this.Controls.Add(this.ProjectProgressBar);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.OverallProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "StatusForm";
            this.Text = "StatusForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.Windows.Forms.ProgressBar OverallProgressBar;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.ProgressBar ProjectProgressBar;
        private System.Windows.Forms.Label TotalLabel;
        private System.Windows.Forms.Label ProjectLabel;

    }
}
