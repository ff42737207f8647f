using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The control editing one setting in the panels and editors: a list for a choice, a check box
    /// for a flag, a text box for a number (valid when it parses and lies within the property's
    /// Minimum..Maximum), a text or a table ("x;y" per line), shown pink while not valid. Load shows
    /// the property's value, Store writes the edited one when it is valid and differs from the one
    /// shown.
    /// </summary>
    public class ZENRETIX_PropertyRow
    {
        private static readonly Color InvalidColor = Color.LightPink;
        public readonly InteractiveProperty Property;
        public readonly Control Control;
        public event EventHandler Edited;

        public ZENRETIX_PropertyRow(InteractiveProperty property)
        {
            Property = property;
            if (property is InteractiveChoice || property is InteractiveList)
            {
                ComboBox box = new ComboBox();
                box.DropDownStyle = ComboBoxStyle.DropDownList;
                box.SelectedIndexChanged += OnEdited;
                Control = box;
            }
            else if (property is InteractiveBoolean)
            {
                CheckBox box = new CheckBox();
                box.CheckedChanged += OnEdited;
                Control = box;
            }
            else
            {
                TextBox box = new TextBox();
                box.Multiline = property is InteractiveTable;
                box.TextChanged += OnEdited;
                Control = box;
            }
            Control.Name = property.DisplayName;
        }

        private bool loading;
        private string loaded;

        private void OnEdited(object sender, EventArgs e)
        {
            Mark();
            if (!loading && Edited != null)
                Edited(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the property's value (and its items), enabled when it is supported and writable.
        /// </summary>
        public void Load()
        {
            loading = true;
            try
            {
                Control.Enabled = Property.IsSupported && !Property.IsReadOnly;
                ComboBox box = Control as ComboBox;
                if (box != null)
                {
                    box.Items.Clear();
                    if (Property is InteractiveChoice)
                    {
                        foreach (object item in ((InteractiveChoice)Property).Items)
                            box.Items.Add(item);
                        box.SelectedIndex = Math.Min((int)((InteractiveChoice)Property).Value, box.Items.Count - 1);
                    }
                    else
                    {
                        foreach (string item in ((InteractiveList)Property).Items)
                            box.Items.Add(item);
                        box.SelectedIndex = ((InteractiveList)Property).Index;
                    }
                    // An empty list offers nothing to choose.
                    box.Enabled &= box.Items.Count > 0;
                }
                else if (Control is CheckBox)
                    ((CheckBox)Control).Checked = ((InteractiveBoolean)Property).Value;
                else if (Property is InteractiveTable)
                    Control.Text = ZENRETIX_FunctionBlock.ToText(Property).Replace("|", Environment.NewLine);
                else if (Property is InteractiveDecimal)
                    Control.Text = ((InteractiveDecimal)Property).Value.ToString(CultureInfo.CurrentCulture);
                else
                    Control.Text = ((InteractiveString)Property).Value;
            }
            finally
            {
                loading = false;
                loaded = Edit;
                Mark();
            }
        }

        /// <summary>
        /// The edited value in the settings file's text form, or null when it is not valid.
        /// </summary>
        private string Edit
        {
            get
            {
                if (Control is ComboBox)
                {
                    int i = ((ComboBox)Control).SelectedIndex;
                    if (i < 0)
                        return null;
                    return Property is InteractiveList ? (string)((ComboBox)Control).SelectedItem : i.ToString(CultureInfo.InvariantCulture);
                }
                if (Control is CheckBox)
                    return ((CheckBox)Control).Checked.ToString();
                if (Property is InteractiveTable)
                    return Table(Control.Text);
                if (Property is InteractiveDecimal)
                {
                    decimal v;
                    InteractiveDecimal d = (InteractiveDecimal)Property;
                    if (!decimal.TryParse(Control.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out v) || v < d.Minimum || v > d.Maximum)
                        return null;
                    return v.ToString(CultureInfo.InvariantCulture);
                }
                return Control.Text;
            }
        }

        /// <summary>
        /// "x;y" lines of current-culture numbers in the settings file form, or null.
        /// </summary>
        private static string Table(string text)
        {
            List<string> pairs = new List<string>();
            foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] xy = line.Split(';');
                decimal x, y;
                if (xy.Length != 2 || !decimal.TryParse(xy[0], NumberStyles.Number, CultureInfo.CurrentCulture, out x) || !decimal.TryParse(xy[1], NumberStyles.Number, CultureInfo.CurrentCulture, out y))
                    return null;
                pairs.Add(string.Format(CultureInfo.InvariantCulture, "{0};{1}", x, y));
            }
            return string.Join("|", pairs.ToArray());
        }

        /// <summary>
        /// Shows the row pink while its value is not valid.
        /// </summary>
        public void Mark()
        {
            Control.BackColor = Valid ? Color.Empty : InvalidColor;
        }

        public bool Valid
        {
            get { return !Control.Enabled || Edit != null; }
        }

        public bool Changed
        {
            get { return Control.Enabled && Edit != null && Edit != loaded; }
        }

        /// <summary>
        /// Writes the edited value when it is valid and differs from the one last shown.
        /// </summary>
        public void Store()
        {
            if (Changed)
            {
                ZENRETIX_FunctionBlock.FromText(Property, Edit, true);
                loaded = Edit;
            }
        }
    }
}
