using System.Windows.Forms;
namespace VSTools.Converters.UI
{
    partial class CheckBoxFilterListForm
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
            this.ItemsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.CancelButton = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.AllCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // ItemsCheckedListBox
            // 
            this.ItemsCheckedListBox.CheckOnClick = true;
            this.ItemsCheckedListBox.FormattingEnabled = true;
            this.ItemsCheckedListBox.Location = new System.Drawing.Point(2, 27);
            this.ItemsCheckedListBox.Name = "ItemsCheckedListBox";
            this.ItemsCheckedListBox.Size = new System.Drawing.Size(337, 229);
            this.ItemsCheckedListBox.TabIndex = 0;
            this.ItemsCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ItemsCheckedListBox_ItemCheck);
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(264, 269);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(75, 23);
            this.CancelButton.TabIndex = 1;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(183, 269);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 2;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // AllCheckBox
            // 
            this.AllCheckBox.AutoSize = true;
            this.AllCheckBox.Location = new System.Drawing.Point(2, 4);
            this.AllCheckBox.Name = "AllCheckBox";
            this.AllCheckBox.Size = new System.Drawing.Size(37, 17);
            this.AllCheckBox.TabIndex = 3;
            this.AllCheckBox.Text = "All";
            this.AllCheckBox.UseVisualStyleBackColor = true;
            this.AllCheckBox.CheckedChanged += new System.EventHandler(this.AllCheckBox_CheckedChanged);
            // 
            // CheckBoxFilterListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(351, 295);
            this.Controls.Add(this.AllCheckBox);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.ItemsCheckedListBox);
            this.Name = "CheckBoxFilterListForm";
            this.Text = "CheckBoxFilterListForm";
            this.Load += new System.EventHandler(this.CheckBoxFilterListForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.Windows.Forms.CheckedListBox ItemsCheckedListBox;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button OKButton;
        private CheckBox AllCheckBox;
    }
}
