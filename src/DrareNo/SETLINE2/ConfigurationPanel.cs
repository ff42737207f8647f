using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrareNo.SETLINE2 {

	/// <summary>
	/// One page of a device's configuration: Populate shows the device's settings, Validate
	/// writes the edited ones back (when the user clicks OK).
	/// </summary>
	public class ConfigurationPanel : UserControl {

		private TableLayoutPanel fields = null;

		/// <summary>
		/// The name devices and links find the panel by.
		/// </summary>
		public virtual string InternalTitle {
			get { return Name; }
		}

		public virtual void Populate(PropertyStub ps) {
		}

		public virtual void Validate(PropertyStub ps) {
		}

		/// <summary>
		/// Removes (and disposes) the panels with that title.
		/// </summary>
		public static void Remove(List<ConfigurationPanel> panels, string title) {
			foreach (ConfigurationPanel cp in panels.FindAll(p => p.InternalTitle == title)) {
				panels.Remove(cp);
				cp.Dispose();
			}
		}

		/// <summary>
		/// Adds a row "caption: field" to the panel's two-column grid and returns the field.
		/// </summary>
		protected T AddField<T>(string caption, T field) where T : Control {
			if (fields == null) {
				fields = new TableLayoutPanel();
				fields.ColumnCount = 2;
				fields.AutoSize = true;
				fields.Dock = DockStyle.Top;
				fields.Padding = new Padding(8);
				Controls.Add(fields);
			}
			Label label = new Label();
			label.Text = caption;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			field.Width = 200;
			fields.Controls.Add(label);
			fields.Controls.Add(field);
			return field;
		}

		protected TextBox AddText(string caption, bool readOnly) {
			TextBox box = AddField(caption, new TextBox());
			box.ReadOnly = readOnly;
			return box;
		}

		protected NumericUpDown AddNumber(string caption, decimal minimum, decimal maximum) {
			NumericUpDown number = AddField(caption, new NumericUpDown());
			number.Minimum = minimum;
			number.Maximum = maximum;
			return number;
		}

		protected ComboBox AddChoice(string caption, Type enumType) {
			ComboBox box = AddField(caption, new ComboBox());
			box.DropDownStyle = ComboBoxStyle.DropDownList;
			box.Items.AddRange(Enum.GetNames(enumType));
			return box;
		}
	}

	/// <summary>
	/// What every device shows first: manufacturer, product, name, alias and the number of
	/// online requests. Name and alias can be edited.
	/// </summary>
	public class InformationPanel : ConfigurationPanel {

		private readonly TextBox manufacturerBox;
		private readonly TextBox productBox;
		private readonly TextBox nameBox;
		private readonly TextBox aliasBox;
		private readonly TextBox onlineCounterBox;

		public InformationPanel() {
			manufacturerBox = AddText("Manufacturer", true);
			productBox = AddText("Product", true);
			nameBox = AddText("Name", false);
			aliasBox = AddText("Alias", false);
			onlineCounterBox = AddText("Online requests", true);
		}

		public override string InternalTitle {
			get { return "Information"; }
		}

		public override void Populate(PropertyStub ps) {
			InteractiveObject io = (InteractiveObject)ps;
			manufacturerBox.Text = io.Manufacturer;
			productBox.Text = io.ProductDesignation;
			nameBox.Text = io.DisplayName;
			aliasBox.Text = io.Alias;
			onlineCounterBox.Text = io.OnlineCounter.ToString();
		}

		public override void Validate(PropertyStub ps) {
			InteractiveObject io = (InteractiveObject)ps;
			io.DisplayName = nameBox.Text;
			io.Alias = aliasBox.Text;
		}
	}
}
