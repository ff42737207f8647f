/*
 * Writes a report as a semicolon-separated text file. ExportToFileImpl joins the directory and
 * file name and calls ProduceReport, which writes labelled metadata lines, the introduction, every
 * non-empty table and the conclusion in UTF-8. Each table is a title framed by dashed lines, then
 * its header rows, then one line per data row. Data values are placed into columns by matching
 * their Nickname against the table's headers. The outcome of an export is recorded in
 * StateProperty.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Generic.Report;
using SL2ITF = DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2.Devices {
  public class CsvReport : AbstractFileReport {
    public CsvReport() {
    }

      /// <summary>
      /// The dashed line contains no separator, so it fills a single cell.
      /// </summary>
      private static readonly string TABLE_SEPARATOR = "--------------------------------------------------------------------------";
      private static readonly string CSV_SEPARATOR = ";";

    /// <summary>
    /// FileMode.Create overwrites any existing file. Disposing the writer flushes all buffered text
    /// before the file closes.
    /// </summary>
    private void ProduceReport(string path) {
      using (FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write)) {
        using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8)) {
          sw.WriteLine("{0}{1}{2}", "Title", CSV_SEPARATOR, ReportTitle);
          sw.WriteLine("{0}{1}{2}", "Sub-title", CSV_SEPARATOR, ReportSubTitle);
          sw.WriteLine("{0}{1}{2}", "Date", CSV_SEPARATOR, ReportDate);
          sw.WriteLine("{0}{1}{2}", "Time", CSV_SEPARATOR, ReportTime);
          sw.WriteLine("{0}{1}{2}", "Operator", CSV_SEPARATOR, OperatorName);
          sw.WriteLine(ReportIntroduction);
          sw.WriteLine();
          ProduceTables(sw);
          sw.WriteLine();
          sw.WriteLine(ReportConclusion);
        }
      }
    }

    private void ProduceTables(StreamWriter sw) {
      // Empty tables are skipped and do not clear the flag, so blank lines appear only between
      // tables that are actually written.
      bool first = true;
      foreach (ReportTable rt in ReportTables) {
        if (!rt.IsEmpty) {
          if (first) {
            first = false;
          }
          else {
            sw.WriteLine();
          }
          ProduceTable(sw, rt);
        }
      }
    }

    private void ProduceTable(StreamWriter sw, ReportTable table) {
      sw.WriteLine(TABLE_SEPARATOR);
      sw.WriteLine(table.Title);
      sw.WriteLine(TABLE_SEPARATOR);
      ProduceTableHeader(sw, table);
      ProduceTableContent(sw, table);
    }

    /// <summary>
    /// A separator follows every header cell, even a null one, so columns stay aligned with the
    /// data rows. For example, headers [A, null, B] produce "A;;B;".
    /// </summary>
    private void ProduceTableHeader(StreamWriter sw, ReportTable table) {
      ReportValue[][] headers = table.GetColumnHeaders();
      foreach (ReportValue[] values in headers) {
        foreach (ReportValue value in values) {
          if (value != null) {
            sw.Write(value.Title);
          }
          sw.Write(CSV_SEPARATOR);
        }
        sw.WriteLine();
      }
    }

    /// <summary>
    /// Returns the column position j of the first matching header, scanning all header rows in
    /// order and skipping null cells. The row index i is not part of the result, and -1 means no
    /// header matched.
    /// </summary>
    private int FindColumnIndexOf(ReportValue value, ReportValue[][] headers) {
      for (int i = 0; i < headers.Length; ++i) {
        for (int j = 0; j < headers[i].Length; ++j) {
          ReportValue header = headers[i][j];
          if (header != null) {
            if (value.Nickname == header.Nickname) {
              return j;
            }
          }
        }
      }
      return -1;
    }

    private void ProduceTableContent(StreamWriter sw, ReportTable table) {
      ReportValue[][] headers = table.GetColumnHeaders();
      foreach (ReportGroup row in table.Rows) {

        // Values with no matching header are dropped. A later value that maps to the same column
        // overwrites the earlier one.
        int columnCount = table.MaxColumnCount;
        ReportValue[] rowData = new ReportValue[columnCount];
        foreach (ReportValue value in row.Values) {
          int index = FindColumnIndexOf(value, headers);
          if (index != -1) {
            rowData[index] = value;
          }
        }
        // Unfilled cells still write a separator, so every row has MaxColumnCount separators.
        foreach (ReportValue value in rowData) {
          if (value != null ) {
            sw.Write(value.Title);
          }
          sw.Write(CSV_SEPARATOR);
        }
        sw.WriteLine();
      }
    }

    protected override void ExportToPrinterImpl(bool showOptions) {
      MessageBox.Show("not implemented");
    }

    /// <summary>
    /// On success, returns the full path. On any exception, records the error message and rethrows
    /// it with its stack trace intact.
    /// </summary>
    protected override string ExportToFileImpl(string dir, string file) {
      try {
        string fullFilePath = Path.Combine(dir, file);

        ProduceReport(fullFilePath);
        StateProperty.Set(IOStateLevels.Information, IOStateKeys.None, "Report exported to " + fullFilePath);
        return fullFilePath;
      }
      catch (Exception exc) {
        StateProperty.Set(IOStateLevels.Error, IOStateKeys.None, exc.Message);
        throw;
      }
    }

    /// <summary>
    /// Every name, including unrecognised ones, returns the same icon.
    /// </summary>
    public override Image GetPicture(string name) {
      switch (name) {
        case "Icon": {
            return ReportResources.HtmlReportIcon;
          }
        default: {
            return ReportResources.HtmlReportIcon;
          }
      }
    }

    public override string Manufacturer {
      get {
        return "Generic";
      }
    }

    public override string ProductDesignation {
      get {
        return "CSV Report";
      }
    }

    public override string FileExtension {
      get {
        return "csv";
      }
    }
  }
}
