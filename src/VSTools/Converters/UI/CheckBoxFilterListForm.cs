/*
 * Lets the user tick which of a set of named items to keep, and writes the ticks back into a
 * name-to-bool dictionary. Either constructor supplies that dictionary. On load it is copied into
 * the checked list box, and the All box is ticked only when every value is true. OK copies each
 * box's state back by name, while Cancel leaves the dictionary as it was. A one-shot flag keeps
 * unticking a single item from unticking every item through the All box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VSTools.Converters.UI
{
    public partial class CheckBoxFilterListForm : Form
    {
        /// <summary>
        /// Set just before the ItemCheck handler clears the All box, so the CheckedChanged that
        /// follows skips SetAllCheckState(false); that handler resets it after one use.
        /// </summary>
        bool _IgnoreCheckChange;

        public IDictionary<string, bool> Items { get; private set; }

        private CheckBoxFilterListForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The dictionary is kept by reference, so OK writes the results straight into the caller's
        /// dictionary.
        /// </summary>
        public CheckBoxFilterListForm(IDictionary<string, bool> items)
            : this()
        {
            Items = items;
        }

        /// <summary>
        /// A repeated name makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public CheckBoxFilterListForm(IEnumerable<string> items, bool selected = true)
            : this()
        {
            Items = new Dictionary<string, bool>();
            foreach (var item in items)
                Items.Add(item, selected);
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < ItemsCheckedListBox.Items.Count; i++)
            {
                var itemName = ItemsCheckedListBox.Items[i].ToString();
                var isChecked = ItemsCheckedListBox.GetItemChecked(i);
                Items[itemName] = isChecked;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void CheckBoxFilterListForm_Load(object sender, EventArgs e)
        {
            // With no items the loop never runs, so All starts ticked.
            bool allChecked = true;
            foreach (var item in Items)
            {
                if (allChecked && !item.Value)
                    allChecked = false;
                ItemsCheckedListBox.Items.Add(item.Key, item.Value);
            }
            // Setting true raises CheckedChanged and re-ticks every item, which are already
            // ticked.
            AllCheckBox.Checked = allChecked;    
        }

        private void AllCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_IgnoreCheckChange)
            {
                _IgnoreCheckChange = false;
                return;
            }

            SetAllCheckState(AllCheckBox.Checked);
        }

        private void SetAllCheckState(bool checkAll)
        {
            for (var i = 0; i < ItemsCheckedListBox.Items.Count; i++)
                ItemsCheckedListBox.SetItemChecked(i, checkAll);
        }

        private void ItemsCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the change, so NewValue is the coming state. Only an untick
            // clears All; ticking the last open item does not re-tick it.
            if (AllCheckBox.Checked && e.NewValue == CheckState.Unchecked)
            {
                _IgnoreCheckChange = true;
                AllCheckBox.Checked = false;
            }
        }


    }
}
