/*
 * Renders the report to PDF with iTextSharp. Fonts and paragraph spacings are looked up by style
 * id in tables filled by LoadFont and LoadMargin, falling back to Courier and 10 points.
 * ExportToFileImpl opens an A4 document whose top margin fits a brand header image, which the
 * nested page handler draws at the end of each page. ProduceReport then adds the title, subtitle,
 * a three-column date/time/operator table, the introduction, the non-empty tables and the
 * conclusion. Table rows are placed by matching value Nicknames to header columns.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Generic.Report;

using iTextSharp.text;
using iTextSharp.text.pdf;

using Font = iTextSharp.text.Font;
using Rectangle = iTextSharp.text.Rectangle;
using Image = System.Drawing.Image;

namespace DrareNo.SETLINE2.Devices
{
	public class PdfReport : AbstractFileReport
	{
		readonly Font defaultFont;
		readonly float defaultSpacingAfter;
		readonly float defaultSpacingBefore;
		/// <summary>
		/// These are keyed by style id. The spacing tables hold boxed floats written by LoadMargin,
		/// which is why the getters can cast them straight to float.
		/// </summary>
		Hashtable fonts = new Hashtable();
		Hashtable spacingsAfter = new Hashtable();
		Hashtable spacingsBefore = new Hashtable();

		public PdfReport() : base() {
			this.defaultFont = FontFactory.GetFont(FontFactory.COURIER);
			this.defaultSpacingBefore = 10;
			this.defaultSpacingAfter = 10;
		}

		/// <summary>
		/// The Hashtable indexer yields null for an unknown id, which selects the Courier default.
		/// </summary>
		private Font GetFont(string name) {
			Font f = (Font)fonts[name];
			if (f == null)
				return this.defaultFont;

			return f;
		}

		/// <summary>
		/// An id with no LoadMargin entry gets the 10-point default.
		/// </summary>
		private float GetSpacingAfter(string name) {
			try {
				float f = this.defaultSpacingAfter;
				if (spacingsAfter.Contains(name)) {
					f = (float)spacingsAfter[name];
				}

				return f;
			} catch (NullReferenceException) {
				return this.defaultSpacingAfter;
			}
		}

		private float GetSpacingBefore(string name) {
			try {
				float f = this.defaultSpacingBefore;
				if (spacingsBefore.Contains(name)) {
					f = (float)spacingsBefore[name];
				}

				return f;
			} catch (NullReferenceException) {
				return this.defaultSpacingBefore;
			}
		}

		private Paragraph MakeParagraph(string content, string style) {
			return MakeParagraph(content, style, true);
		}

		/// <summary>
		/// Leading is 1.1 times the font size, so 12 points gives 13.2. Lines after the first are
		/// prefixed with "\r\n" and have italic toggled: upright if the style font is italic,
		/// italic otherwise. For example, "Title\nnote" renders "note" as an italic second line.
		/// Callers pass useSpacing false for table cells so cells get no extra space above or
		/// below.
		/// </summary>
		private Paragraph MakeParagraph(string content, string style, bool useSpacing) {
			Font font = this.GetFont(style);

			Paragraph para = new Paragraph();
			para.Leading = font.GetCalculatedLeading(1.1f);
			if (useSpacing) {
				para.SpacingBefore = this.GetSpacingBefore(style);
				para.SpacingAfter = this.GetSpacingAfter(style);
			}

			string[] lines = content.Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				if (string.IsNullOrEmpty(lines[i]))
					continue;
				string trimed = lines[i].Trim();
				if (string.IsNullOrEmpty(trimed))
					continue;
				if (i != 0)
					trimed = "\r\n" + trimed;

				Font lineFont = font;
				if (i > 0) {
					int style_to_use = font.Style;
					if (font.IsItalic())
						style_to_use &= ~Font.ITALIC;
					else
						style_to_use |= Font.ITALIC;
					lineFont = new Font(font.BaseFont, font.Size, style_to_use, font.Color);
				}

				Phrase phrase = new Phrase(trimed, lineFont);
				para.Add(phrase);
			}
			return para;
		}

		/// <summary>
		/// Reads a comma-separated, case-insensitive list: "Bold, italic" gives BOLD|ITALIC.
		/// Unknown words are ignored, and null gives 0, the normal style.
		/// </summary>
		private int StringToStyle(string style) {
			int fontStyle = 0;
			if (style != null) {
				try {
					string[] styles = style.Split(',');
					foreach (string aStyle in styles) {
						string trimed = aStyle.Trim().ToLower();
						if (string.IsNullOrEmpty(trimed))
							continue;

						switch (trimed) {
							case "bold": fontStyle |= Font.BOLD; break;
							case "italic": fontStyle |= Font.ITALIC; break;
						}
					}
				} catch {
					fontStyle = 0;
				}
			}
			return fontStyle;
		}

		/// <summary>
		/// A null or unparsable size falls back to 12. Parsing follows the current culture's number
		/// format.
		/// </summary>
		private float StringToSize(string size) {
			float res;
			try {
				res = float.Parse(size);
			} catch {
				res = 12;
			}
			return res;
		}

		/// <summary>
		/// Only these four names are recognized; anything else, including null, gives black.
		/// </summary>
		private BaseColor StringToColor(string color) {
			BaseColor res = BaseColor.Black;
			if (!string.IsNullOrEmpty(color)) {
				color = color.Trim().ToLower();
				switch (color) {
					case "black": res = BaseColor.Black; break;
					case "red": res = BaseColor.Red; break;
					case "blue": res = BaseColor.Blue; break;
					case "green": res = BaseColor.Green; break;
				}
			}
			return res;
		}

		/// <summary>
		/// If FontFactory throws, Courier is stored instead. A repeated id overwrites the earlier
		/// font.
		/// </summary>
		protected override void LoadFont(string id, string name, string size, string style, string color) {
			Font f = defaultFont;

			float fontSize = StringToSize(size);
			int fontStyle = StringToStyle(style);
			BaseColor fontColor = StringToColor(color);

			try {
				f = FontFactory.GetFont(name, fontSize, fontStyle, fontColor);
			} catch {
				f = this.defaultFont;
			}

			fonts[id] = f;
		}

		/// <summary>
		/// Top maps to spacing before and bottom to spacing after. Each is parsed on its own, so a
		/// bad top value still allows a valid bottom.
		/// </summary>
		protected override void LoadMargin(string id, string top, string bottom) {
			try {
				spacingsBefore[id] = float.Parse(top);
			} catch {
				spacingsBefore[id] = defaultSpacingBefore;
			}
			try {
				spacingsAfter[id] = float.Parse(bottom);
			} catch {
				spacingsAfter[id] = defaultSpacingAfter;
			}
		}

		/// <summary>
		/// Title and subtitle are centered, while the introduction and conclusion are justified.
		/// </summary>
		private void ProduceReport(Document output) {
			Paragraph para;

			para = MakeParagraph(ReportTitle, "ReportTitle");
			para.Alignment = Element.ALIGN_CENTER;
			output.Add(para);

			para = MakeParagraph(ReportSubTitle, "ReportSubTitle");
			para.Alignment = Element.ALIGN_CENTER;
			output.Add(para);

			// Three columns make the six cells fill exactly two rows: labels, then values.
			PdfPTable cartouche = new PdfPTable(3);
			cartouche.AddCell(new Phrase("Date", GetFont("ReportSpecsHeaders")));
			cartouche.AddCell(new Phrase("Time", GetFont("ReportSpecsHeaders")));
			cartouche.AddCell(new Phrase("Operator", GetFont("ReportSpecsHeaders")));
			cartouche.AddCell(new Phrase(ReportDate, GetFont("ReportSpecsEntries")));
			cartouche.AddCell(new Phrase(ReportTime, GetFont("ReportSpecsEntries")));
			cartouche.AddCell(new Phrase(OperatorName, GetFont("ReportSpecsEntries")));
			output.Add(cartouche);

			para = MakeParagraph(ReportIntroduction, "ReportIntroduction");
			para.Alignment = Element.ALIGN_JUSTIFIED;
			output.Add(para);

			ProduceTables(output);

			para = MakeParagraph(ReportConclusion, "ReportConclusion");
			para.Alignment = Element.ALIGN_JUSTIFIED;
			output.Add(para);
		}

		protected override void ExportToPrinterImpl(bool showOptions) {
		}

		/// <summary>
		/// The handler is created first because the top margin depends on its image height: an
		/// 80-point-high image gives an 80-point margin, a 30-point one gives 50. FileMode.Create
		/// replaces any existing file. Closing the document in finally finishes the PDF even when
		/// building fails.
		/// </summary>
		protected override string ExportToFileImpl(string dir, string file) {
			MyPageEventHandler eventHandler = new MyPageEventHandler();
			float topmargin = Math.Max(50, eventHandler.ImageHeader.Height);

			Document output = new Document(PageSize.A4, 40f, 40f, topmargin, 50);
			string path = Path.Combine(dir, file);

			try {
				PdfWriter writer = PdfWriter.GetInstance(output, new FileStream(path, FileMode.Create));
				// The page event is attached before Open so every page, the first included,
				// receives the header.
				writer.PageEvent = eventHandler;

				output.Open();
				ProduceReport(output);

				return path;
			} finally {
				output.Close();
			}
		}

		private void ProduceTables(Document output) {
			foreach (ReportTable table in ReportTables) {
				if (!table.IsEmpty)
					this.produceTable(output, table);
			}
		}

		/// <summary>
		/// PdfPTable wraps to a new row after every MaxColumnCount cells, so header cells, with
		/// their colspans, and content cells must each add up to that width to stay aligned.
		/// </summary>
		private void produceTable(Document output, ReportTable report) {
			// title
			Paragraph title = MakeParagraph(report.Title, "ReportTable");
			PdfPTable table = new PdfPTable(report.MaxColumnCount);
			produceTableHeader(table, report);
			produceTableContent(table, report);

			output.Add(title);
			output.Add(table);
		}

		/// <summary>
		/// Uses the same null-slot colspan merging as the HTML output. Header rows flow into the
		/// same cell grid as the content that follows.
		/// </summary>
		private void produceTableHeader(PdfPTable table, ReportTable report) {
			ReportValue[][] headers = report.GetColumnHeaders();

			foreach (ReportValue[] rowHeaders in headers) {
				for (int i = 0; i < rowHeaders.Length; i++) {
					ReportValue rowHeader = rowHeaders[i];
					PdfPCell cell = new PdfPCell();
					cell.AddElement(this.MakeParagraph(rowHeader.Title, "ReportTableHeader", false));

					int colspan;
					for (colspan = 1; i + colspan < rowHeaders.Length && rowHeaders[i + colspan] == null; colspan++) { }
					if (colspan > 1) {
						cell.Colspan = colspan;
						i += colspan - 1;
					}

					table.AddCell(cell);
				}
			}

		}

		private int FindColumnIndexOf(ReportValue value, ReportValue[][] headers) {
			for (int depth = 0; depth < headers.Length; depth++)
				for (int colIndex = 0; colIndex < headers[depth].Length; colIndex++) {
					ReportValue cell = headers[depth][colIndex];
					if (cell != null && value.Nickname == cell.Nickname)
						return colIndex;
				}

			return -1;
		}

		/// <summary>
		/// Only unmatched values (-1) are skipped, so header column indices must stay below
		/// MaxColumnCount or the assignment throws. A value's own color takes precedence over the
		/// row color. Empty slots get plain cells without the row color.
		/// </summary>
		private void produceTableContent(PdfPTable table, ReportTable report) {
			ReportValue[][] headers = report.GetColumnHeaders();

			foreach (ReportGroup reportRow in report.Rows) {
				int columnCount = report.MaxColumnCount;
				ReportValue[] values = new ReportValue[columnCount];
				foreach (ReportValue value in reportRow.Values) {
					int index = FindColumnIndexOf(value, headers);
					// if the value doesn't fit in, skip it
					if (index == -1)
						continue;

					values[index] = value;
				}

				foreach (ReportValue entry in values) {
					PdfPCell cell;
					if (entry != null) {
						cell = new PdfPCell();
						cell.HorizontalAlignment = Element.ALIGN_RIGHT;

						Paragraph para = this.MakeParagraph(entry.Title, "ReportTableEntries", false);
						para.Alignment = Element.ALIGN_RIGHT;
						cell.AddElement(para);

						if (entry.BackColor != Color.Empty) {
							// BaseColor is built directly from the System.Drawing color.
							cell.BackgroundColor = new BaseColor(entry.BackColor);
						}
						else if (reportRow.BackColor != Color.Empty) {
							cell.BackgroundColor = new BaseColor(reportRow.BackColor);	
						}
					} else {
						cell = new PdfPCell();
					}

					table.AddCell(cell);
				}
			}
		}

		/// <summary>
		/// Every name returns the same icon.
		/// </summary>
		public override Image GetPicture(string name) {
			switch (name) {
				case "Icon":
				default:
					return ReportResources.PdfReportIcon;
			}
		}

		public override string Manufacturer { get { return "Generic"; } }

		public override string ProductDesignation { get { return "PDF Report"; } }

		public override string FileExtension { get { return "pdf"; } }


		/// <summary>
		/// Holds the brand header image for one export and stamps it at the top of each finished
		/// page.
		/// </summary>
		class MyPageEventHandler : PdfPageEventHelper
		{
            readonly iTextSharp.text.Image imageHeader;

			public MyPageEventHandler() {
                // The brand bitmap goes in as PNG bytes; its transparent pixels stay transparent.
                using (MemoryStream png = new MemoryStream()) {
                    DrareNo.BrandManager.GetBitmap("reportHeader").Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    this.imageHeader = iTextSharp.text.Image.GetInstance(png.ToArray());
                }
			}

			public iTextSharp.text.Image ImageHeader { get { return imageHeader; } }

			/// <summary>
			/// The top margin serves as the header band height. The one-cell table spans the full
			/// page width, and the image is scaled to fit a cell of that fixed height.
			/// WriteSelectedRows takes the table's top edge as y: with A4 height 842 and a margin
			/// of 50, the row is 50 high and y = 842 - 50 + 50 = 842, so the image fills the band
			/// at the page top. Rows 0 to -1 means all rows.
			/// </summary>
			public override void OnEndPage(PdfWriter writer, Document document) {
				float maxWidth = document.TopMargin;
				Rectangle psize = document.PageSize;

				PdfPTable headerTable = new PdfPTable(1);
				headerTable.TotalWidth = psize.Width;

				PdfPCell header = new PdfPCell(this.ImageHeader, true);
				header.HorizontalAlignment = Element.ALIGN_CENTER;
				header.FixedHeight = maxWidth;
				header.Border = Rectangle.NO_BORDER;

				headerTable.AddCell(header);
				headerTable.WriteSelectedRows(0, -1, 0f, psize.Height - maxWidth + headerTable.TotalHeight, writer.DirectContent);
			}
		}
	}
}
