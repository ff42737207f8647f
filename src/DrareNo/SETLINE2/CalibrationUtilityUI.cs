using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Xml;

using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// The calibration utility's page: the stream, a grid of commands (function 30 with a command
	/// category, a code, a sub-code and the register whose float is read back, -1 for none), each
	/// row run by its Execute button with the value read shown in Result; the console below. The
	/// grid and the stream are saved as
	/// &lt;grid connection="stream name"&gt;&lt;row description=".." category=".." .. /&gt;..&lt;/grid&gt;,
	/// one attribute per column.
	/// </summary>
	public class CalibrationUtilityUI : UserControl
	{
		private readonly CalibrationUtility calibration;
		internal readonly StreamComboBox connectionComboBox = new StreamComboBox();
		internal readonly DataGridView grid = new DataGridView();

		public CalibrationUtilityUI(CalibrationUtility calibration)
		{
			this.calibration = calibration;
			connectionComboBox.StreamSelected += delegate(InteractiveStream s) { calibration.Connection = s; };
			grid.Dock = DockStyle.Fill;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			grid.Columns.Add("description", "Description");
			grid.Columns.Add("category", "Command");
			grid.Columns.Add("code", "Code");
			grid.Columns.Add("subcode", "Sub-code");
			grid.Columns.Add("register", "Register");
			grid.Columns.Add("result", "Result");
			grid.Columns["result"].ReadOnly = true;
			DataGridViewButtonColumn execute = new DataGridViewButtonColumn();
			execute.Text = "Execute";
			execute.UseColumnTextForButtonValue = true;
			grid.Columns.Add(execute);
			grid.CellContentClick += delegate(object sender, DataGridViewCellEventArgs e)
			{
				if (e.RowIndex >= 0 && e.ColumnIndex == execute.Index && !grid.Rows[e.RowIndex].IsNewRow)
					ExecuteRow(grid.Rows[e.RowIndex]);
			};
			ScriptConsoleActivityUI consoleUI = new ScriptConsoleActivityUI(calibration.Console);
			consoleUI.Dock = DockStyle.Bottom;
			consoleUI.Height = 150;
			Controls.Add(grid);
			Controls.Add(consoleUI);
			Controls.Add(ControlRows.Build("Connection:", connectionComboBox));
		}

		private static string Cell(DataGridViewRow row, string column)
		{
			return Convert.ToString(row.Cells[column].Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Runs the row's command; Result shows the float read back, or the error.
		/// </summary>
		internal void ExecuteRow(DataGridViewRow row)
		{
			try
			{
				string register = Cell(row, "register");
				float value = calibration.Execute(
					float.Parse(Cell(row, "category"), CultureInfo.InvariantCulture),
					byte.Parse(Cell(row, "code")),
					ushort.Parse(Cell(row, "subcode")),
					string.IsNullOrEmpty(register) ? -1 : int.Parse(register));
				row.Cells["result"].Value = value.ToString(CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				row.Cells["result"].Value = e.Message;
			}
		}

		internal void selectConnection(InteractiveStream stream)
		{
			connectionComboBox.Choose(stream);
		}

		internal void WriteDataGridViewXML(StreamWriter output)
		{
			string stream = calibration.Connection == null ? "" : calibration.Connection.DisplayName;
			output.WriteLine("<grid connection=\"{0}\">", SecurityElement.Escape(stream));
			foreach (DataGridViewRow row in grid.Rows)
			{
				if (row.IsNewRow)
					continue;
				output.Write("<row");
				foreach (DataGridViewColumn column in grid.Columns)
					if (column is DataGridViewTextBoxColumn && row.Cells[column.Index].Value != null)
						output.Write(" {0}=\"{1}\"", column.Name, SecurityElement.Escape(Cell(row, column.Name)));
				output.WriteLine(" />");
			}
			output.WriteLine("</grid>");
		}

		/// <summary>
		/// Read on the grid element: its rows replace the grid's; other elements are left alone.
		/// </summary>
		internal void ReadDataGridViewXML(XmlReader input, out string streamName)
		{
			streamName = null;
			if (input.Name != "grid")
				return;
			streamName = input.GetAttribute("connection");
			grid.Rows.Clear();
			using (XmlReader rows = input.ReadSubtree())
			{
				while (rows.Read())
				{
					if (rows.NodeType != XmlNodeType.Element || rows.Name != "row")
						continue;
					DataGridViewRow row = grid.Rows[grid.Rows.Add()];
					foreach (DataGridViewColumn column in grid.Columns)
						if (column is DataGridViewTextBoxColumn)
							row.Cells[column.Index].Value = rows.GetAttribute(column.Name);
				}
			}
		}
	}
}
