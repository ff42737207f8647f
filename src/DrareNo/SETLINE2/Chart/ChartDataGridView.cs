using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Globalization;

namespace DrareNo.SETLINE2.Chart {
	/// <summary>
	/// Provide a DataGridView linked to ChartData
	/// </summary>
	public partial class ChartDataGridView : UserControl {

		/// <summary>
		/// Triggered when datagridview content is modified by the user.
		/// </summary>
		public event EventHandler ChartPointModified;

		/// <summary>
		/// Triggered when datagridview content is modified by the user and a new point is added.
		/// </summary>
		public event EventHandler ChartPointAdded;

		/// <summary>
		/// Triggered when datagridview content is modified by the user and a point is removed.
		/// </summary>
		public event EventHandler ChartPointRemoved;

		/// <summary>
		/// Triggered before importing data to the datagridview.
		/// </summary>
		public event EventHandler BeforeImport;

		/// <summary>
		/// Triggered after importing data to the datagridview.
		/// </summary>
		public event EventHandler AfterImport;

		/// <summary>
		/// Triggered when a DataGridViewCellEventArgs occur
		/// </summary>
		/// <remarks>
		/// This event is raised when a ChartDataGridView add or modify a cell
		/// </remarks>
		public event DataGridViewCellEventHandler ValidateCellContent;

		/// <summary>
		/// Create a new ChartDataGridView
		/// </summary>
		public ChartDataGridView()
			: this(new ChartData()) {
		}

		private ChartData chartData = null;
		/// <summary>
		/// Create a new ChartDataGridView
		/// </summary>
		/// <param name="cd">ChartData to plot (a ChartData instance)</param>
		private ChartDataGridView(ChartData cd) {
			InitializeComponent();
			InitializeGridView();
			Chart = cd;
			Disposed += new EventHandler( ChartDataGridView_Disposed );
		}

		/// <summary>
		/// To avoid memory leaks
		/// </summary>
		private void ChartDataGridView_Disposed(object sender, EventArgs e) {
			// Drops subscribers so this control no longer holds references to listeners.
			ChartPointModified = null;
			ChartPointAdded = null;
			ChartPointRemoved = null;
			BeforeImport = null;
			AfterImport = null;
		}
		/// <summary>
		/// Get the internal ToolStrip (allow to add or remove a tool or use it to show/hide)
		/// </summary>
		public ToolStrip ToolStrip {
			get {
				return toolStrip1;
			}
		}
		/// <summary>
		/// Data to display
		/// </summary>
		public ChartData Chart {
			get {
				return chartData;
			}
			set{
				// Detach from the old ChartData before swapping so its ChartDataChanged no longer
				// refreshes this grid, and attach only after the grid has been filled from the new
				// one.
				UnregisterEvents();
				chartData = value;
				FromChartToGrid();
				RegisterEvents();
			}
		}

		/// <summary>
		/// Get/Set the Chart X axis label
		/// </summary>
		public string XTitle {
			get {
				return dataGridView1.Columns[0].Name;
			}
			set {
				dataGridView1.Columns[0].Name = value;
			}
		}

		/// <summary>
		/// Get/Set the Chart Y axis label
		/// </summary>
		public string YTitle {
			get {
				return dataGridView1.Columns[1].Name;
			}
			set {
				dataGridView1.Columns[1].Name = value;
			}
		}

		/// <summary>
		/// Unregister events before changing the Chart, if there is an affectation problem, call this method
		/// </summary>
		private void UnregisterEvents() {
			if (chartData != null) {
				chartData.ChartDataChanged -= new EventHandler(chartData_ChartDataChanged);
			}
		}
		/// <summary>
		/// Register events after having changed the Chart, if there is an affectation problem, check this method
		/// </summary>
		private void RegisterEvents() {
			if (chartData != null) {
				chartData.ChartDataChanged += new EventHandler(chartData_ChartDataChanged);
			}
		}
		private void chartData_ChartDataChanged(object sender, EventArgs e) {
			FromChartToGrid();
		}

		// Last Cell number
		private int selectedColumnIndex;
		/// <summary>
		/// Enables event after DataGridView is initialized
		/// </summary>
		private void InitializeGridView() {
			// Column index 2 is the third column, the button column.
			selectedColumnIndex = 2;
			EnableEvents();
		}

		/// <summary>
		/// Activates the CellValidating and CellValueChanged and CurrentCellDirtyStateChanged events, 
		/// </summary>
		/// <remarks>
		/// When these events are activated, any change to a cell content updated in range data too.
		/// </remarks>
		private void EnableEvents() {
			dataGridView1.CellValidating += new DataGridViewCellValidatingEventHandler(dataGridView1_CellValidating);
			dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(dataGridView1_CellValueChanged);
			dataGridView1.CurrentCellDirtyStateChanged += new EventHandler(dataGridView1_CurrentCellDirtyStateChanged);
			dataGridView1.RowsRemoved += new DataGridViewRowsRemovedEventHandler(dataGridView1_RowsRemoved);
			dataGridView1.CellContentClick += new DataGridViewCellEventHandler(dataGridView1_CellContentClick);
		}

		/// <summary>
		/// User clicks on the delete button
		/// </summary>
		private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e) {
			// Only the delete button column reacts. Header clicks (row -1) and the new row, which
			// has no point, are ignored.
			if (e.ColumnIndex == selectedColumnIndex) {
				if (e.RowIndex >= 0) {
					if (e.RowIndex != dataGridView1.NewRowIndex) {
						dataGridView1.Rows.RemoveAt(e.RowIndex);
					}
				}
			}
		}

		/// <summary>
		/// Disables CellValidating and CellValueChanged and CurrentCellDirtyStateChanged events
		/// </summary>
		/// <remarks>
		/// When these events are deactivated, any change to a cell content is not updated in the range data. On the other hand
		/// if any of the range data is modified, control is updated to show changes
		/// </remarks>
		private void DisableEvents() {
			dataGridView1.CellValidating -= new DataGridViewCellValidatingEventHandler(dataGridView1_CellValidating);
			dataGridView1.CellValueChanged -= new DataGridViewCellEventHandler(dataGridView1_CellValueChanged);
			dataGridView1.CurrentCellDirtyStateChanged -= new EventHandler(dataGridView1_CurrentCellDirtyStateChanged);
			dataGridView1.RowsRemoved -= new DataGridViewRowsRemovedEventHandler(dataGridView1_RowsRemoved);
			dataGridView1.CellContentClick -= new DataGridViewCellEventHandler(dataGridView1_CellContentClick);
		}

		/// <summary>
		/// Clear the error message on the row if the user modifies it
		/// </summary>
		/// <remarks>
		/// This function is recomanded by the DataGridView documentation
		/// </remarks>
		private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e) {
			// Clear the row error in case the user presses ESC.   
			int iRow = dataGridView1.CurrentCell.RowIndex;
			// Any change to the current cell clears its row's validation error.
			dataGridView1.Rows[iRow].ErrorText = null;

			// Check box edits are committed immediately so CellValueChanged fires without leaving
			// the cell.
			if (dataGridView1.CurrentCell is DataGridViewCheckBoxCell) {
				dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
			} 
		}

		/// <summary>
		/// Raised when one or more rows have been removed
		/// </summary>
		/// <remarks>
		/// Update points in ChartData
		/// </remarks>
		private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e) {
			try {
				// RemoveAt raises RowsRemoved, which removes the matching points from ChartData.
				// Rows with no point behind them make RemovePoints throw ArgumentException.
				chartData.RemovePoints(e.RowIndex, e.RowCount);
				// No single point describes a removal, so the sender is null.
				OnChartPointRemoved(null);
			} catch (ArgumentException) {
				// Points aren't represented in Chart
			}
		}

		/// <summary>
		/// Raised when a cell or more is modified by the user
		/// </summary>
		/// <remarks>
		/// When a cell value is modified, the content is updated in Chart object. If cell value has been successfully updated
		/// in Chart, ChartDataChanged is raised.
		/// </remarks>
		private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
			if (e.ColumnIndex < 0) {
				return;
			}
			if (e.RowIndex < 0) {
				return;
			}
			// The grid holds one row per point followed by the new row. A row index equal to the
			// point count is the new row, which has no point yet.
			if (e.RowIndex == chartData.PointsCount) {	////////New row
				// Add new point to Chart
				ChartPoint p = null;
				if (e.ColumnIndex == 0) {
					string x = (string)dataGridView1[e.ColumnIndex,e.RowIndex].FormattedValue;
					decimal dx = Parse(x);
					// Only the edited column comes from the user. The other coordinate takes the
					// configured default.
					p = new ChartPoint(dx, NewPointDefaultY);
				}
				else if (e.ColumnIndex == 1) {
					string y = (string)dataGridView1[e.ColumnIndex,e.RowIndex].FormattedValue;
					decimal dy = Parse(y);
					p = new ChartPoint(NewPointDefaultX, dy);
				}
				if (p != null) {
					try {
						int insertedIndex = chartData.AddPoint(p);
						OnChartPointAdded(p);
						DataGridViewCell newCell = dataGridView1[e.ColumnIndex, insertedIndex];
						// Moving the current cell is deferred until this handler returns, because
						// DataGridView throws if CurrentCell changes while a cell value change is
						// still being handled. The point may have been inserted at a sorted
						// position, so focus follows insertedIndex, not e.RowIndex.
						dataGridView1.BeginInvoke(new MethodInvoker(delegate() {
							// If the grid has changed before the deferred call runs, the cell may
							// no longer be valid, so any failure is ignored.
							try {
								dataGridView1.CurrentCell = newCell;
							} catch {
							}
						}));
					}
					catch (ArgumentException) {
						// The point isn't validated
						//  - x alrerady exist if sorted by x
						//  - y alrerady exist if sorted by y
						dataGridView1.Rows.RemoveAt(e.RowIndex);
					}
				}
			}
			else {
				if (e.ColumnIndex == 0) {
					string content = (string)dataGridView1[e.ColumnIndex,e.RowIndex].FormattedValue;
					decimal value = string.IsNullOrEmpty(content) ? 0 : Parse( content );
					chartData.Points[e.RowIndex].X = value;
				}
				else if (e.ColumnIndex == 1) {
					string content = (string)dataGridView1[e.ColumnIndex,e.RowIndex].FormattedValue;
					decimal value = string.IsNullOrEmpty(content) ? 0 : Parse(content);
					chartData.Points[e.RowIndex].Y = value;
				}
				// Point updated
				chartData.OnChartPointUpdated(e.RowIndex);
				// Listeners get the edited point as sender, not this control.
				OnChartPointModified(chartData.Points[e.RowIndex]);
			}
			if (ValidateCellContent != null) {
				ValidateCellContent(sender, e);
			}
		}

		/// <summary>
		/// Parse a input text to a decimal value
		/// </summary>
		/// <remarks>
		/// Parse method first tries to convert user text to a decimal value using current culture settings. If this method fails,
		/// text is parsed using invariant culture
		/// </remarks>
		/// <param name="s">A string containing a decimal value</param>
		/// <returns>Converted value</returns>
		/// <exception cref="System.FormatException">Thrown when text can't be parsed to value</exception>
		public static decimal Parse(string s) {
			try {
				// The current culture is tried first, without thousands separators. If it rejects
				// the text, the invariant culture is used, so "1.5" is still read as 1.5 under a
				// culture whose decimal separator is a comma (and whose thousands separator is a dot).
				return decimal.Parse(s, NumberStyles.Number & ~NumberStyles.AllowThousands);
			}
			catch (FormatException) {
				return decimal.Parse(s, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Raised when a cell content changes, we have to check if content is correct before validating it.
		/// </summary>
		private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
			string errorMessage = null;
			if (!ValidateCellFormatting(e.ColumnIndex, e.RowIndex, (string)e.FormattedValue, out errorMessage)) {
				dataGridView1.Rows[e.RowIndex].ErrorText = errorMessage;
				// Cancel the operation
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Check cells content
		/// </summary>
		/// <param name="columnIndex">Column number (0 is X column, 1 is Y column)</param>
		/// <param name="rowIndex">Row number. Note than last row is always "new row" row</param>
		/// <param name="valueAsString">Value of cell (all values are decimal values)</param>
		/// <param name="errorText">Error message to display to the user</param>
		/// <returns>True if cell content is ok, false otherwise</returns>
		private bool ValidateCellFormatting(int columnIndex, int rowIndex, string valueAsString, out string errorText) {
			errorText = null;
			if (columnIndex != 0 && columnIndex != 1) {
				return true;	// No special checking
			}
			decimal value = 0;
			try {
				// An empty cell counts as 0 for the duplicate check below.
				if (!string.IsNullOrEmpty(valueAsString)) {
					value = Parse(valueAsString);
				}
			} catch {
				// This is decimal 1 with scale 1, which is 0.1. It is shown in the error message
				// as an example of a valid number in the current culture's format.
				decimal delta = new decimal(1, 0, 0, false, (byte)1);
				errorText = string.Format(TRANSLATIONS.Trad.GetString("MATH_NOT_A_DECIMAL_VALUE"), valueAsString, delta.ToString());
				return false;
			}

			// Duplicates are checked only on the column the chart is sorted by. The row being
			// edited may keep its own value. The new row is skipped here: ChartData admits equal
			// keys, so an import adds its point first and is refused by this check just after.
			if (columnIndex == 0 && chartData.SortColumn == ChartData.SortingColumn.X) {
				int existingX = chartData.PointExistsWithSameX(value);
				if (existingX != -1 && existingX != rowIndex && rowIndex != dataGridView1.NewRowIndex) {
					errorText = TRANSLATIONS.Trad.GetString("MATH_X_ALREADY_DEFINED");
					return false;
				}
			} else if (columnIndex == 1 && chartData.SortColumn == ChartData.SortingColumn.Y) {
				int existingY = chartData.PointExistsWithSameY(value);
				if (existingY != -1 && existingY != rowIndex && rowIndex != dataGridView1.NewRowIndex) {
					// Y duplicates reuse the X message key.
					errorText = TRANSLATIONS.Trad.GetString("MATH_X_ALREADY_DEFINED");
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Fills DataGridView with all points. All rows are removed and filled with all available point.
		/// If there are any error, please check mehtods FromChartToGrid and AddRow
		/// </summary>
		public void FromChartToGrid() {
			// ChartDataChanged may be raised off the UI thread, so the refresh is posted to the
			// grid's thread and runs later.
			if (dataGridView1.InvokeRequired) {
				dataGridView1.BeginInvoke(new MethodInvoker(delegate() {
					FromChartToGrid_delegate();
				}));
			} else {
				FromChartToGrid_delegate();
			}
		}

		private void FromChartToGrid_delegate() {
			if (chartData != null) {
				// The grid is refilled from the chart, so its edits must not flow back to the chart.
				DisableEvents();
				int rowIndex = 0;
				foreach (ChartPoint point in chartData.Points) {
					// Existing rows are overwritten in place rather than cleared, which keeps the
					// row count and the new row stable.
					if (rowIndex < dataGridView1.RowCount
						&& rowIndex != dataGridView1.NewRowIndex) {
						dataGridView1[0, rowIndex].Value = point.X;
						dataGridView1[1, rowIndex].Value = point.Y;
					}
					else {
						object[] values = { point.X, point.Y };
						dataGridView1.Rows.Add(values);
					}
					// Row headers show 1-based point numbers.
					dataGridView1.Rows[rowIndex].HeaderCell.Value = (rowIndex + 1).ToString();
					++rowIndex;
				}
				// RowCount - 1 leaves the new row alone. For example, 5 rows (4 data rows and the
				// new row) with 3 points removes row 3 once, leaving 4 rows.
				while (dataGridView1.RowCount - 1 > rowIndex) {
					dataGridView1.Rows.RemoveAt(rowIndex);
				}

				// Columns are always sorted by column
				switch (chartData.SortColumn) {
					// Any unknown sort column is treated as X.
					default:
					case ChartData.SortingColumn.X:
						// The sort column is always displayed first.
						dataGridView1.Columns[0].DisplayIndex = 0;
						dataGridView1.Columns[1].DisplayIndex = 1;
						break;
					case ChartData.SortingColumn.Y:
						dataGridView1.Columns[1].DisplayIndex = 0;
						dataGridView1.Columns[0].DisplayIndex = 1;
						break;
				}
				EnableEvents();
			}
		}

		/// <summary>
		/// Noticy listeners that a point have been modified by user
		/// </summary>
		private void OnChartPointModified(ChartPoint p) {
			if (ChartPointModified != null) {
				ChartPointModified(p, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Noticy listeners that a new point has been added by the user
		/// </summary>
		private void OnChartPointAdded(ChartPoint p) {
			if (ChartPointAdded != null) {
				ChartPointAdded(p, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Noticy listeners that a point has been removed
		/// </summary>
		private void OnChartPointRemoved(ChartPoint p) {
			if (ChartPointRemoved != null) {
				ChartPointRemoved(p, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Update range with values from stream
		/// </summary>
		/// <remarks>
		/// CSV syntax, CultureInvariant
		/// </remarks>
		private void importToolStripButton_Click(object sender, EventArgs e) {
			// Commits any pending cell edit so it is part of the grid before import.
			dataGridView1.EndEdit();
			using (OpenFileDialog ofd = new OpenFileDialog()) {
				ofd.Filter = "Chart data file (*.csv)|*.csv|All files (*.*)|*.*";
				DialogResult result = ofd.ShowDialog();
				if (result == DialogResult.OK) {
					using (Stream stream = ofd.OpenFile()) {
						try {
							ImportFrom(stream);
						} catch (Exception ex) {
							MessageBox.Show(ex.Message, TRANSLATIONS.Trad.GetString("APP_IMPORT_ERROR"));
						} finally {
							stream.Close();
						}
					}
				}
			}
		}

		/// <summary>
		/// Open a SaveFileDialog and saves range data
		/// </summary>
		private void exportToolStripButton_Click(object sender, EventArgs e) {
			// Commits any pending cell edit so it is included in the export.
			dataGridView1.EndEdit();
			using (SaveFileDialog sfd = new SaveFileDialog()) {
				sfd.Filter = "Chart data file (*.csv)|*.csv|All files (*.*)|*.*";
				DialogResult result = sfd.ShowDialog();
				if (result == DialogResult.OK) {
					using (Stream stream = sfd.OpenFile()) {
						try {
							ExportTo(stream);
						} finally {
							stream.Close();
						}
					}
				}
			}
		}

		/// <summary>
		/// Export current points data to the stream
		/// </summary>
		/// <remarks>
		/// Export to CSV syntax, CultureInvariant
		/// </remarks>
		/// <param name="output">Output stream</param>
		public void ExportTo(Stream output) {
			using (StreamWriter writer = new StreamWriter(output)) {
				try {
					// Each line is written as "a; b;", with a trailing delimiter, and ImportFrom
					// reads only the first two fields.
					string header = string.Format("{0}; {1};", dataGridView1.Columns[0].Name, dataGridView1.Columns[1].Name);
					writer.WriteLine(header);
					for (int i = 0; i < dataGridView1.RowCount; i++) {
						DataGridViewRow row = dataGridView1.Rows[i];
						if (row.IsNewRow == false) {	// Don't export the new line
							// The casts require every data cell to hold a decimal, as
							// FromChartToGrid and ImportFrom store them.
							decimal x = (decimal)dataGridView1[0, i].Value;
							decimal y = (decimal)dataGridView1[1, i].Value;
							// Invariant culture output, for example "1.5; -2;", matches what
							// ImportFrom parses.
							string line = string.Format("{0}; {1};",
								x.ToString(CultureInfo.InvariantCulture),
								y.ToString(CultureInfo.InvariantCulture));
							writer.WriteLine(line);
						}
					}
				} finally {
					writer.Close();
				}
			}
		}

		/// <summary>
		/// Import points to current Chart
		/// </summary>
		/// <remarks>
		/// Import values from CSV syntax, CultureInvariant. An error is raised if points in the file can't be validat 
		/// </remarks>
		/// <exception cref="System.Exception">Thrown if a exception is raised while importing points (points are not correctly formated)</exception>
		/// <param name="input">Input stream</param>
		public void ImportFrom(Stream input) {
			const char delim = ';';
			using (StreamReader reader = new StreamReader(input)) {
				try {
					if (BeforeImport != null) {
						// Noticy users that we are going to clear al entries
						BeforeImport(this, EventArgs.Empty);
					}
					string line;
					int currentRow = 0;
					// Emptying ChartData empties the grid through ChartDataChanged (clearing the rows
					// instead would count the new row too, and RemovePoints would refuse them all).
					chartData.RemoveAllPoints();
					while ((line = reader.ReadLine()) != null) {
						string[] fields = line.Split(delim);
						try {
							decimal x = decimal.Parse(fields[0], CultureInfo.InvariantCulture);
							decimal y = decimal.Parse(fields[1], CultureInfo.InvariantCulture);
							// Writing to the new row is not possible, so a data row is added in
							// front of it first.
							if (currentRow == dataGridView1.NewRowIndex) {
								// Last row is the new row...
								dataGridView1.Rows.Add();
							}
							// The X assignment raises CellValueChanged, which adds the point, with
							// its Y from the file, to ChartData before the duplicate check below
							// runs. Only the X column is validated.
							decimal defaultY = newPointDefaultY;
							newPointDefaultY = y;
							try {
								dataGridView1[0, currentRow].Value = x;
							} finally {
								newPointDefaultY = defaultY;
							}
							// The point is inserted after every point whose sort key is not greater,
							// which need not be currentRow when the file is not sorted.
							bool byY = chartData.SortColumn == ChartData.SortingColumn.Y;
							int pointRow = chartData.Points.Count(p => (byY ? p.Y : p.X) <= (byY ? y : x)) - 1;
							string errorMessage;
							if (!ValidateCellFormatting(0, pointRow, fields[0], out errorMessage)) {
								// We have to remove row
								dataGridView1.Rows.RemoveAt(pointRow);
								// Error wile updating
								throw new FormatException(errorMessage);
							}
							++currentRow;
						} catch (FormatException) {
							// FormatException are not sent
							if (currentRow > 0) {
								// While some points are defined, an error occurs
								throw;
							}
						}
					}
				} finally {
					// AfterImport is raised even when the import fails, so it always pairs with
					// BeforeImport.
					reader.Close();
					if (AfterImport != null) {
						AfterImport(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Get the number of point stored in the datagridview
		/// </summary>
		/// <remarks>
		/// If last row is the new row, then the new row is not counted in PointsCount
		/// </remarks>
		public int PointsCount {
			get {
				int pointsCount = dataGridView1.RowCount;
				// The trailing new row is not a point and is excluded from the count.
				if (dataGridView1.Rows[pointsCount - 1].IsNewRow) {
					pointsCount--;
				}
				return pointsCount;
			}
		}

		/// <summary>
		/// Get the X value of a row
		/// </summary>
		/// <param name="index">Index of the row (0 based index)</param>
		/// <returns>value of points in X column</returns>
		public decimal GetX(int index) {
			return (decimal)dataGridView1[0, index].Value;
		}

		/// <summary>
		/// Get the Y value of a row
		/// </summary>
		/// <param name="index">Index of the row (0 based index)</param>
		/// <returns>value of points in Y column</returns>
		public decimal GetY(int index) {
			return (decimal)dataGridView1[1, index].Value;
		}

		/// <summary>
		/// Get the internal control. (fils, columns and rows can be modified if needed)
		/// </summary>
		public DataGridView DataGridView {
			get {
				return dataGridView1;
			}
		}

		/// <summary>
		/// Add a row for the given X. All ohers columns are set to the default value.
		/// </summary>
		/// <param name="x">X value coordinate</param>
		public void AddRow(decimal x) {
			MethodInvoker mi = new MethodInvoker(delegate(){
				_AddRow(x);
			});
			if (InvokeRequired) {
				// Invoke blocks the calling thread until the row has been added on the UI thread.
				Invoke(mi);
			} else {
				_AddRow(x);
			}
		}
		private void _AddRow(decimal x) {
			int rowIndex = dataGridView1.Rows.Add();
			// Only X is set here. The value CellValueChanged receives for a new row depends on
			// which column was edited.
			dataGridView1[0, rowIndex].Value = x;
		}

		/// <summary>
		/// Initial Y value used when the user adds a new row.
		/// </summary>
		private decimal newPointDefaultY = 0;
		/// <summary>
		/// Get/Set the initial Y value when creating a new Row
		/// </summary>
		public decimal NewPointDefaultY {
			get {
				return newPointDefaultY;
			}
			set {
				newPointDefaultY = value;
			}
		}

		/// <summary>
		/// Initial X value used when the user adds a new row.
		/// </summary>
		private decimal newPointDefaultX = 0;
		/// <summary>
		/// Get/Set the initial X value when creating a new Row
		/// </summary>
		public decimal NewPointDefaultX {
			get {
				return newPointDefaultX;
			}
			set {
				newPointDefaultX = value;
			}
		}

		/// <summary>
		/// Get the index of the supprimer colum, can be used be disable it while removal is forbidden.
		/// </summary>
		public int SelectedColumnIndex {
			get {
				return selectedColumnIndex;
			}
		}
	}
}
