/*
 * Exports report tables as an OpenDocument spreadsheet (.ods). A zipped template from the
 * resources is unpacked into a temporary directory. ProduceReport then replaces every table in its
 * content.xml with one table per ReportTable, and the directory is zipped again into the output
 * file. Printing and file export both run these three steps in that order, and they differ only in
 * where the zip is written and what happens to it afterwards. Header rows become string cells,
 * where null entries widen the cell to their left. Row values are placed under the header whose
 * nickname matches, and they become float cells when they parse as numbers.
 */
using System;
using DrareNo.SETLINE2;


namespace DrareNo.SETLINE2.Devices
{
    using System.Xml;
    using System.IO;
    using Ionic.Zip;
    using System.Drawing;

    public class OdsReport : AbstractFileReport
    {
        /// <summary>
        /// These are the OpenDocument and related namespace URIs. CreateElement and CreateAttribute
        /// pair them with the prefixed names so that the new nodes serialize under the prefixes the
        /// template already declares.
        /// </summary>
        public static readonly String XMLNS_TABLE = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
        public static readonly String XMLNS_OFFICE = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        public static readonly String XMLNS_TEXT = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        public static readonly String XMLNS_STYLE = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
        public static readonly String XMLNS_DRAW = "urn:oasis:names:tc:opendocument:xmlns:drawing:1.0";
        public static readonly String XMLNS_FO = "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0";
        public static readonly String XMLNS_XLINK = "http://www.w3.org/1999/xlink";
        public static readonly String XMLNS_DC = "http://purl.org/dc/elements/1.1/";
        public static readonly String XMLNS_NUMBER = "urn:oasis:names:tc:opendocument:xmlns:datastyle:1.0";
        public static readonly String XMLNS_SVG = "urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0";
        public static readonly String XMLNS_MSOXL = "http://schemas.microsoft.com/office/excel/formula";

        /// <summary>
        /// constructor
        /// </summary>
        public OdsReport()
        {
        }

        /// <summary>
        /// Replace the tables of the unpacked document's content.xml
        /// with the tables of this report.
        /// </summary>
        /// <param name="workingDir">The directory holding the unpacked document.</param>
        private void ProduceReport(String workingDir)
        {
            var docFile = Path.Combine(workingDir, "content.xml");
            XmlDocument doc = new XmlDocument();
            // With a null resolver, XmlDocument does not fetch any external DTD or entity while it
            // loads content.xml.
            doc.XmlResolver = null;
            doc.Load(docFile);
            
            // remove pre-existing tables, only retain content
            XmlNodeList tableNodes = doc.GetElementsByTagName("table:table");
            // GetElementsByTagName returns a live list. Removing nodes while walking it would
            // shift the indexes and skip tables, so the nodes are copied into an array first and
            // removed afterwards.
            XmlNode[] tableNodes2 = new XmlNode[tableNodes.Count];
            for (int i = 0; i < tableNodes.Count; i++)
            {
                tableNodes2[i] = tableNodes[i];
            }
            foreach(var tableNode in tableNodes2) {
                tableNode.ParentNode.RemoveChild(tableNode);
            }

            

            // now append our tables
            XmlNodeList nodes = doc.GetElementsByTagName("office:spreadsheet");
            // The tables need exactly one office:spreadsheet element to hang from. A template with
            // none, or with several, aborts the export with a plain Exception before anything is
            // saved.
            if (nodes.Count != 1)
            {
                throw new Exception();
            }
            // The old tables are removed before this call, so the saved content.xml holds only the
            // tables of this report, in the order of ReportTables.
            ProduceTables(doc, nodes[0]);

            doc.Save(docFile);
            return;
        }

        /// <summary>
        /// Export content to printer: the document is saved to a temporary file and opened in the
        /// system's spreadsheet viewer, which prints it.
        /// </summary>
        /// <param name="showOptions"></param>
        protected override void ExportToPrinterImpl(bool showOptions)
        {
            var dir = GenerateOdsWorkingCopy();
            ProduceReport(dir);
            // A random base name with the ods extension keeps each print job in its own file in
            // the temp folder.
            String fileName = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetRandomFileName(), FileExtension));
            RepackOdsWorkingCopy(dir, fileName);
            SystemToolkit.Open(fileName);
        }

        /// <summary>
        /// The directory tree is zipped back into a document, keeping each file's folder inside the
        /// archive.
        /// </summary>
        private void RepackOdsWorkingCopy(string workingDir, string outputFile)
        {
            using (ZipFile zip = new ZipFile())
            {
                // recurse into the subdirectories of the working directory,
                // adding all files found.
                string[] filenames = Directory.GetFiles(workingDir, "*.*", System.IO.SearchOption.AllDirectories);
                foreach (String filename in filenames)
                {
                    // A file at the root of the working directory gets an empty directory name, so
                    // it goes to the archive root, while a file such as META-INF/manifest.xml is
                    // stored under META-INF.
                    String relName = FilesToolkit.GetRelativePath(workingDir, filename);
                    relName = Path.GetDirectoryName(relName);
                    zip.AddFile(filename, relName);
                }
                zip.Save(outputFile);
            }
        }

        /// <summary>
        /// The embedded template is unpacked into a new, randomly named folder under the temp path,
        /// and the path of that folder is returned. ProduceReport edits it in place.
        /// </summary>
        private String GenerateOdsWorkingCopy()
        {
            // Write template content to a temp file.
            // This is a relatively safe thing to do, because stream export is not supported
            // by many sources.
            byte[] template = global::Generic.Report.ReportResources.OdsTemplate;
            // GetTempFileName creates an empty file, so OpenWrite overwrites it from the start and
            // nothing from an older file is left behind.
            String tempFile = Path.GetTempFileName();
            using (FileStream strm = File.OpenWrite(tempFile))
            {
                strm.Write(template, 0, template.Length);
            }

            // unpack the template into a temporary location
            var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDir);
            // ZipFile.Read opens the copy on disk that was just written. Every entry is extracted
            // and overwrites any file with the same name.
            using (ZipFile zip = ZipFile.Read(tempFile))
            {
                foreach (ZipEntry e in zip)
                {
                    e.Extract(tempDir, ExtractExistingFileAction.OverwriteSilently);
                }
            }

            return tempDir;
        }

        /// <summary>
        /// Export the content to a file.
        /// </summary>
        /// <param name="dir">The output directory to use.</param>
        /// <param name="file">The proposed file name to use.</param>
        /// <returns>The absolute name of the file, where the export was generated.</returns>
        protected override string ExportToFileImpl(String dir, String file)
        {
            // Any failure in unpacking, table building or zipping is recorded as an error state
            // with its message. It is then rethrown with throw;, which keeps the original stack
            // trace for the caller.
            try
            {
                var workingDir = GenerateOdsWorkingCopy();
                ProduceReport(workingDir);
                String fileName = Path.Combine(dir, file);
                RepackOdsWorkingCopy(workingDir, fileName);
                // The Info state is set only after the zip has been written, so it always names a
                // file that exists.
                StateProperty.Set(IOStateLevels.Info, IOStateKeys.Empty, "Report exported to " + fileName);                
                return fileName;
            }
            catch (Exception e)
            {
                StateProperty.Set(IOStateLevels.Error, IOStateKeys.Empty, e.Message);
                throw;
            }
        }

        /// <summary>
        /// One sheet is appended per ReportTable, in the order the collection enumerates them.
        /// </summary>
        private void ProduceTables(XmlDocument doc, XmlNode spreadsheetNode)
        {
            foreach (ReportTable table in ReportTables)
            {
                this.produceTable(doc, spreadsheetNode, table);
            }
        }

        private void produceTable(XmlDocument doc, XmlNode spreadsheetNode, ReportTable table)
        {
            // The table element is attached to the spreadsheet first, and then it gets its name,
            // its style and a single column declaration.
            XmlNode tableNode = doc.CreateElement("table:table", XMLNS_TABLE);
            spreadsheetNode.AppendChild(tableNode);

            var tableNameAttribute = doc.CreateAttribute("table:name", XMLNS_TABLE);
            // The table title becomes the sheet name that the spreadsheet application shows.
            tableNameAttribute.Value = table.Title;
            tableNode.Attributes.Append(tableNameAttribute);

            var tableStyleAttribute = doc.CreateAttribute("table:style-name", XMLNS_TABLE);
            tableStyleAttribute.Value = "ta1";
            tableNode.Attributes.Append(tableStyleAttribute);

            // The column declaration is appended before any row, because in an OpenDocument table
            // the columns come before the rows.
            var tableColumnNode = doc.CreateElement("table:table-column", XMLNS_TABLE);
            tableNode.AppendChild(tableColumnNode);

            var tableColNameAttribute = doc.CreateAttribute("table:style-name", XMLNS_TABLE);
            tableColNameAttribute.Value = "co1";
            tableColumnNode.Attributes.Append(tableColNameAttribute);
            var tableColStyleAttribute = doc.CreateAttribute("table:default-cell-style-name", XMLNS_TABLE);
            tableColStyleAttribute.Value = "ce1";
            tableColumnNode.Attributes.Append(tableColStyleAttribute);
            var tableColRepAttribute = doc.CreateAttribute("table:number-columns-repeated", XMLNS_TABLE);
            // A single declaration repeated 16384 times gives every column the co1 style and the
            // ce1 default cell style.
            tableColRepAttribute.Value = "16384";
            tableColumnNode.Attributes.Append(tableColRepAttribute);

            // The header rows are written first, and the data rows follow in the same table.
            this.produceTableHeader(doc, tableNode, table);
            this.produceTableContent(doc, tableNode, table);
        }

        private void produceTableHeader(XmlDocument doc, XmlNode tableNode, ReportTable report)
        {
            // Each header row is written as one table row of string cells. Null entries do not get
            // a cell of their own, but widen the cell before them.
            ReportValue[][] headers = report.GetColumnHeaders();
            foreach (ReportValue[] headerRow in headers)
            {
                var tableRowNode = doc.CreateElement("table:table-row", XMLNS_TABLE);
                tableNode.AppendChild(tableRowNode);

                var tableRowStyleAttribute = doc.CreateAttribute("table:style-name", XMLNS_TABLE);
                tableRowStyleAttribute.Value = "ro1";
                tableRowNode.Attributes.Append(tableRowStyleAttribute);

                // i is moved by hand, because a spanned cell consumes the null entries after it.
                // Each row should start with a non-null header, since the Title of value is read.
                int i = 0;
                while (i < headerRow.Length)
                {
                    ReportValue value = headerRow[i];
                    var tableCellNode = doc.CreateElement("table:table-cell", XMLNS_TABLE);
                    tableRowNode.AppendChild(tableCellNode);

                    var tableCellStyleAttribute = doc.CreateAttribute("table:style-name", XMLNS_TABLE);
                    tableCellStyleAttribute.Value = "ce1";
                    tableCellNode.Attributes.Append(tableCellStyleAttribute);
                    var officeValueCellStyleAttribute = doc.CreateAttribute("office:value-type", XMLNS_OFFICE);
                    officeValueCellStyleAttribute.Value = "string";
                    tableCellNode.Attributes.Append(officeValueCellStyleAttribute);

                    // join cells: count the null-values next in the array to count the 
                    // number of columns to be spanned
                    int skipCells = 0;
                    // skipCells starts at 1 for the current cell and counts the run of nulls that
                    // follows it. For the row [A, null, null, B], A gives 3 and B gives 1.
                    do
                    {
                        skipCells++;
                    } while ((i + skipCells < headerRow.Length) && headerRow[i + skipCells] == null);

                    // join multiple cells
                    if (skipCells > 1)
                    {
                        // table:number-rows-spanned="1" table:number-columns-spanned="3"
                        var tableCellRowSpanAttribute = doc.CreateAttribute("table:number-rows-spanned", XMLNS_TABLE);
                        tableCellRowSpanAttribute.Value = "1";
                        tableCellNode.Attributes.Append(tableCellRowSpanAttribute);
                        var tableCellColSpanAttribute = doc.CreateAttribute("table:number-columns-spanned", XMLNS_TABLE);
                        tableCellColSpanAttribute.Value = (skipCells).ToString();
                        tableCellNode.Attributes.Append(tableCellColSpanAttribute);
                        // This step and the i++ below jump past the spanned nulls. For A at index
                        // 0 with a span of 3, i becomes 2 and then 3, so B comes next.
                        i += skipCells - 1;
                    }
                    // end join cells

                    var cellContentNode = doc.CreateElement("text:p", XMLNS_TEXT);
                    tableCellNode.AppendChild(cellContentNode);
                    cellContentNode.InnerText = value.Title;
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns the position of the first non-null header, within its own header row, whose
        /// nickname equals the nickname of the value. Rows are searched top to bottom and left to
        /// right, and -1 means that no header matches.
        /// </summary>
        private int FindColumnIndexOf(ReportValue value, ReportValue[][] headers)
        {
            // index of the cell to write the value in
            foreach (var headerRow in headers)
            {
                for (int i = 0; i < headerRow.Length; i++)
                {
                    ReportValue header = headerRow[i];
                    if (header != null)
                    {
                        // The nicknames are compared as strings with ==, so the match is ordinal
                        // and case-sensitive.
                        if (value.Nickname == header.Nickname)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
            
        }


        private void produceTableContent(XmlDocument doc, XmlNode tableNode, ReportTable report)
        {
            // The headers are read once per table and then searched again for every value of every
            // row.
            ReportValue[][] headers = report.GetColumnHeaders();

            foreach (ReportGroup row in report.Rows)
            {
                var tableRowNode = doc.CreateElement("table:table-row", XMLNS_TABLE);
                tableNode.AppendChild(tableRowNode);

                var tableRowStyleAttribute = doc.CreateAttribute("table:style-name", XMLNS_TABLE);
                tableRowStyleAttribute.Value = "ro1";
                tableRowNode.Attributes.Append(tableRowStyleAttribute);

                // One slot per column, each value at its header column; a value with no
                // matching column (-1) is left out, and an unfilled slot gives an empty cell.
                ReportValue[] cells = new ReportValue[report.MaxColumnCount];
                foreach (var value in row.Values)
                {
                    // When two values map to the same column, the one that comes later in
                    // row.Values overwrites the earlier one.
                    int index = this.FindColumnIndexOf(value, headers); 
                    if (index != -1)
                        cells[index] = value;
                }

                foreach(var value in cells)
                {
                    //<table:table-cell table:style-name="Table3.A1" office:value-type="float" office:value="0">
                    //<text:p>0,00</text:p>
                    //</table:table-cell>
                    var tableCellNode = doc.CreateElement("table:table-cell", XMLNS_TABLE);
                    tableRowNode.AppendChild(tableCellNode);

                    var tableCellStyleAttribute = doc.CreateAttribute("table:style-name", XMLNS_TABLE);
                    tableCellStyleAttribute.Value = "ce1";
                    tableCellNode.Attributes.Append(tableCellStyleAttribute);
                    // The ce1 style is set before this check, so an empty slot is still a styled
                    // cell and keeps the columns lined up.
                    if (value == null)
                        continue;

                    decimal dValue;
                    // NumberStyles.Any without thousands separators accepts sign, parentheses,
                    // exponent and the invariant currency sign: "(5)" becomes -5, while "1,5" (a
                    // decimal comma) stays text rather than becoming 15.
                    bool isNumeric = Decimal.TryParse(value.Title, System.Globalization.NumberStyles.Any & ~System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out dValue);
                    if (isNumeric)
                    {
                        // value cell type
                        var officeTypeAttr = doc.CreateAttribute("office:value-type", XMLNS_OFFICE);
                        officeTypeAttr.Value = "float";
                        tableCellNode.Attributes.Append(officeTypeAttr);
                        // value
                        var officeValueAttr = doc.CreateAttribute("office:value", XMLNS_OFFICE);
                        // office:value always uses the invariant form with a dot, while the
                        // visible text:p keeps the original text. "(5)" therefore displays as
                        // "(5)" but is stored as -5.
                        officeValueAttr.Value = dValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        tableCellNode.Attributes.Append(officeValueAttr);
                    }
                    else
                    {
                        // value cell type
                        var officeTypeAttr = doc.CreateAttribute("office:value-type", XMLNS_OFFICE);
                        // Any text that does not parse is stored as a string cell with no
                        // office:value.
                        officeTypeAttr.Value = "string";
                        tableCellNode.Attributes.Append(officeTypeAttr);
                    }

                    var cellContentNode = doc.CreateElement("text:p", XMLNS_TEXT);
                    tableCellNode.AppendChild(cellContentNode);
                    cellContentNode.InnerText = value.Title;
                    
                }
            }
        }

        /// <summary>
        /// The same HtmlReportIcon resource is returned for every requested name, "Icon" or
        /// otherwise.
        /// </summary>
        public override Image GetPicture(string name)
        {
            switch (name)
            {
                case "Icon":
                default:
                    return global::Generic.Report.ReportResources.HtmlReportIcon;
            }
        }

        public override string Manufacturer
        {
            get { return "Generic"; }
        }

       
        public override string ProductDesignation
        {
            get { return "ODS Report"; }
        }

        /// <summary>
        /// This extension is used for the random print file name. It is returned without a leading
        /// dot, as ChangeExtension accepts.
        /// </summary>
        public override string FileExtension
        {
            get { return "ods"; }
        }
    }
}
