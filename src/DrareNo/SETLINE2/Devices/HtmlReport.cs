/*
 * Builds a report as an HTML page inside a WinForms WebBrowser control. A skeleton page with an
 * inline stylesheet is written first. Then the title, subtitle, a date/time/operator table, the
 * introduction, one table per report table and the conclusion are appended to its body as DOM
 * elements. The finished document is either printed through the control or serialized from its
 * root element and appended to a file. The outcome is recorded in StateProperty. Table cells are
 * placed by matching each value's Nickname against the column headers.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Generic.Report;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
	public class HtmlReport : AbstractFileReport
	{
		public HtmlReport() : base() {}

		private HtmlElement MakeTitle(int level, HtmlDocument document, string content, string style) {
			return MakeTitle(level, document, content, style, true);
		}

		private HtmlElement MakeTitle(int level, HtmlDocument document, string content, string style, bool useSpacing) {
			// The tag is built from the level, so level 3 gives "h3".
			return MakeElement("h" + level, document, content, style, useSpacing);
		}

		private HtmlElement MakeParagraph(HtmlDocument document, string content, string style) {
			return MakeParagraph(document, content, style, true);
		}

		private HtmlElement MakeParagraph(HtmlDocument document, string content, string style, bool useSpacing) {
			return MakeElement("p", document, content, style, useSpacing);
		}

		/// <summary>
		/// Splits content on '\n', drops empty or blank lines, trims and HTML-encodes each kept
		/// line, and joins them with &lt;br&gt;. For example, "A\n\nB" becomes "A&lt;br&gt;B". The
		/// test is on the original index, so "\nB" still yields "&lt;br&gt;B". Encoding is needed
		/// because InnerHtml parses markup, so a literal "&lt;" in report text would otherwise
		/// become a tag. A null content throws on Split.
		/// </summary>
		private HtmlElement MakeElement(string elementTag, HtmlDocument document, string content, string style, bool useSpacing) {
			HtmlElement element = document.CreateElement(elementTag);
			element.SetAttribute("class", style);
			string[] lines = content.Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				if (string.IsNullOrEmpty(lines[i]))
					continue;
				string trimed = lines[i].Trim();
				if (string.IsNullOrEmpty(trimed))
					continue;
				trimed = System.Net.WebUtility.HtmlEncode(trimed);
				if (i != 0)
					trimed = "<br>" + trimed;
				element.InnerHtml += trimed;
			}
			return element;
		}

		/// <summary>
		/// Defines rules only for body, table, th, td and the centered_table class; the other class
		/// names set on elements get no styling from this sheet.
		/// </summary>
		private void CreateStyleSheet(StringBuilder sb) {
			sb.AppendLine("body {");
			sb.AppendLine("font-family: sans-serif;");
			sb.AppendLine("}");

			sb.AppendLine("table {");
			sb.AppendLine("width: 80%;");
			sb.AppendLine("border-collapse: collapse;");
			sb.AppendLine("}");

			sb.AppendLine(".centered_table {");
			sb.AppendLine("text-align: center;");
			sb.AppendLine("}");

			sb.AppendLine("th, td {");
			sb.AppendLine("border: 1px solid black;");
			sb.AppendLine("}");

			sb.AppendLine("th {");
			sb.AppendLine("background-color: silver;");
			sb.AppendLine("}");
		}

		/// <summary>
		/// The body is left empty here; ProduceReport appends every visible element to it after the
		/// page is written.
		/// </summary>
		private string CreateSkeleton(string title) {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("<!DOCTYPE HTML>");
			sb.AppendLine("<html>");
			sb.AppendLine("<head>");
			sb.AppendLine(@"<meta http-equiv=""content-type"" content=""text/html; charset=utf-8"" >");
			sb.AppendLine("<title>" + title + "</title>");
			sb.AppendLine(@"<style type=""text/css"">");
			CreateStyleSheet(sb);
			sb.AppendLine("</style>");
			sb.AppendLine("</head>");
			sb.AppendLine("<body>");
			sb.AppendLine("</body>");
			sb.AppendLine("</html>");
			return sb.ToString();
		}

		/// <summary>
		/// Builds a two-row table: translated column labels looked up by key through
		/// Trad.GetString, then the report's date, time and operator. InnerText is used, so these
		/// values are inserted as text, not markup.
		/// </summary>
		private HtmlElement MakeCartouche(HtmlDocument doc) {
			Trad tr = new Trad(Thread.CurrentThread.CurrentUICulture);
			HtmlElement cartouche = doc.CreateElement("DIV");
			cartouche.SetAttribute("class", "centered_table");

			HtmlElement table = doc.CreateElement("TABLE");
			HtmlElement headerRow = doc.CreateElement("TR");
			table.AppendChild(headerRow);

			HtmlElement header = doc.CreateElement("TH");
			header.InnerText = Trad.GetString("APP_DATE");
			header.SetAttribute("class", "ReportSpecsHeaders");
			headerRow.AppendChild(header);
			header = doc.CreateElement("TH");
			header.InnerText = Trad.GetString("APP_TIME");
			header.SetAttribute("class", "ReportSpecsHeaders");
			headerRow.AppendChild(header);
			header = doc.CreateElement("TH");
			header.InnerText = Trad.GetString("OPERATING_GUY");
			header.SetAttribute("class", "ReportSpecsHeaders");
			headerRow.AppendChild(header);

			HtmlElement specsRow = doc.CreateElement("TR");
			table.AppendChild(specsRow);

			HtmlElement spec = doc.CreateElement("TD");
			spec.InnerText = ReportDate;
			spec.SetAttribute("class", "ReportSpecsEntries");
			specsRow.AppendChild(spec);
			spec = doc.CreateElement("TD");
			spec.InnerText = ReportTime;
			spec.SetAttribute("class", "ReportSpecsEntries");
			specsRow.AppendChild(spec);
			spec = doc.CreateElement("TD");
			spec.InnerText = OperatorName;
			spec.SetAttribute("class", "ReportSpecsEntries");
			specsRow.AppendChild(spec);

			cartouche.AppendChild(table);
			return cartouche;
		}

		/// <summary>
		/// Navigates to a blank page and writes the skeleton so that nav.Document has a body to
		/// append to. The order of the appends below is the order of the sections on the page.
		/// </summary>
		private WebBrowser ProduceReport() {
			WebBrowser nav = new WebBrowser();
			nav.Navigate("about:blank");
			nav.Document.Write(CreateSkeleton(DEFAULT_SUB_TITLE));

			// create the report
			HtmlElement e = MakeTitle(1, nav.Document, ReportTitle, "ReportTitle");
			nav.Document.Body.AppendChild(e);

			e = MakeTitle(2, nav.Document, ReportSubTitle, "ReportSubTitle");
			nav.Document.Body.AppendChild(e);

			HtmlElement cartouche = MakeCartouche(nav.Document);
			nav.Document.Body.AppendChild(cartouche);

			e = MakeParagraph(nav.Document, ReportIntroduction, "ReportIntroduction");
			nav.Document.Body.AppendChild(e);

			ProduceTables(nav.Document);

			e = MakeParagraph(nav.Document, ReportConclusion, "ReportConclusion");
			nav.Document.Body.AppendChild(e);

			return nav;
		}

		/// <summary>
		/// Failures are reported as Critical in StateProperty and are not rethrown, so callers only
		/// see the outcome through that state.
		/// </summary>
		protected override void ExportToPrinterImpl(bool showOptions) {
			try {
				WebBrowser nav = ProduceReport();

				if (showOptions)
					nav.ShowPrintDialog();
				else
					nav.Print();

				StateProperty.Set(IOStateLevels.Success, IOStateKeys.DeviceIO, "Report exported to printer");
			}
			catch (Exception e) {
				StateProperty.Set(IOStateLevels.Critical, IOStateKeys.DeviceIO, e.Message);
			}
		}

		/// <summary>
		/// FileMode.Append adds the new report after any existing content in the file rather than
		/// replacing it. Errors are recorded and then rethrown. The finally block closes the writer
		/// before the stream on both paths.
		/// </summary>
		protected override string ExportToFileImpl(string dir, string file) {
			string path = Path.Combine(dir, file);
			FileStream fs = null;
			StreamWriter sw = null;
			string doctype = @"<!DOCTYPE html>";

			try {
				fs = File.Open(path, FileMode.Append, FileAccess.Write);
				sw = new StreamWriter(fs);

				WebBrowser nav = ProduceReport();

				// Body.Parent is the <html> element; its OuterHtml does not carry the DOCTYPE, so
				// one is prepended by hand.
				string html = doctype + nav.Document.Body.Parent.OuterHtml;
				sw.Write(html);

				StateProperty.Set(IOStateLevels.Success, IOStateKeys.FileIO, "Report exported to " + path);

				return path;
			}
			catch (Exception e) {
				StateProperty.Set(IOStateLevels.Critical, IOStateKeys.FileIO, e.Message);
				throw;
			}
			finally {
				if (sw != null)
					sw.Close();
				if (fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Emits every table, including those with no rows.
		/// </summary>
		private void ProduceTables(HtmlDocument doc) {
			foreach (ReportTable table in ReportTables) {
				this.produceTable(doc, table);
			}
		}

		/// <summary>
		/// Adds an h3 caption, then the table wrapped in a centered_table div so the stylesheet
		/// centers its text.
		/// </summary>
		private void produceTable(HtmlDocument doc, ReportTable table) {
			HtmlElement title = MakeTitle(3, doc, table.Title, "ReportTable");
			doc.Body.AppendChild(title);

			HtmlElement div = doc.CreateElement("DIV");
			div.SetAttribute("class", "centered_table");
			HtmlElement htmlTable = doc.CreateElement("TABLE");
			htmlTable.SetAttribute("class", "ReportTable");

			produceTableHeader(doc, htmlTable, table);
			produceTableContent(doc, htmlTable, table);

			div.AppendChild(htmlTable);
			doc.Body.AppendChild(div);
		}

		/// <summary>
		/// Each header row may contain null slots after a cell, and these widen that cell. For
		/// example, [A, null, null, B] gives A colspan 3 and B colspan 1, and i skips past the
		/// merged slots. The first entry of a row must not be null, since its Title is read.
		/// </summary>
		private void produceTableHeader(HtmlDocument doc, HtmlElement table, ReportTable report) {
			HtmlElement header = doc.CreateElement("THEAD");
			table.AppendChild(header);

			ReportValue[][] headers = report.GetColumnHeaders();

			foreach (ReportValue[] rowHeaders in headers) {
				HtmlElement row =  doc.CreateElement("TR");
				header.AppendChild(row);

				for (int i = 0; i < rowHeaders.Length; i++) {
					ReportValue rowHeader = rowHeaders[i];
					HtmlElement th = doc.CreateElement("TH");
					th.InnerText = rowHeader.Title;

					int colspan;
					for (colspan = 1; i + colspan < rowHeaders.Length && rowHeaders[i + colspan] == null; colspan++) { }
					if (colspan > 1) {
						th.SetAttribute("colspan", colspan.ToString());
						i += colspan - 1;
					}

					row.AppendChild(th);
				}
			}
		}

		/// <summary>
		/// Scans header rows from the top, left to right, and returns the column of the first
		/// non-null cell whose Nickname matches; returns -1 if none matches.
		/// </summary>
		private int FindColumnIndexOf(ReportValue value, ReportValue[][] headers) {
			for (int depth = 0; depth < headers.Length; depth++)
				for (int colIndex = 0; colIndex < headers[depth].Length; colIndex++) {
					ReportValue cell =  headers[depth][colIndex];
					if (cell != null && value.Nickname == cell.Nickname)
						return colIndex;
				}
			return -1;
		}

		/// <summary>
		/// Each row is laid into a fixed array of MaxColumnCount slots. Values with no matching
		/// header, or whose index is outside the array, are dropped. If two values map to the same
		/// column, the later one wins. Empty slots still emit an empty TD, so every row has the
		/// same cell count.
		/// </summary>
		private void produceTableContent(HtmlDocument doc, HtmlElement table, ReportTable report) {
			HtmlElement content = doc.CreateElement("TBODY");
			table.AppendChild(content);

			ReportValue[][] headers = report.GetColumnHeaders();

			foreach (ReportGroup reportRow in report.Rows) {
				HtmlElement row =  doc.CreateElement("TR");
				if (reportRow.BackColor != Color.Empty)
					row.SetAttribute("bgcolor", reportRow.BackColor.ToKnownColor().ToString());

				content.AppendChild(row);

				ReportValue[] values = new ReportValue[report.MaxColumnCount];
				foreach (ReportValue value in reportRow.Values) {
					int index = FindColumnIndexOf(value, headers);
					if (index < 0 || index >= values.Length)
						continue;
					values[index] = value;
				}

				foreach (ReportValue entry in values) {
					HtmlElement cell = doc.CreateElement("TD");

					if (entry != null) {
						if (entry.BackColor != Color.Empty)
							cell.SetAttribute("bgcolor", entry.BackColor.ToKnownColor().ToString());
						cell.InnerText = entry.Title;
					}
					row.AppendChild(cell);
				}
			}
		}

		/// <summary>
		/// Every name, including "Icon", returns the same icon.
		/// </summary>
		public override Image GetPicture(string name) {
			switch (name) {
				case "Icon":
				default:
					return ReportResources.HtmlReportIcon;
			}
		}

		public override string Manufacturer { get { return "Generic"; } }

		public override string ProductDesignation { get { return "HTML Report"; } }

		/// <summary>
		/// The extension is given without a leading dot.
		/// </summary>
		public override string FileExtension { get { return "html"; } }
	}
}
