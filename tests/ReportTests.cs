/*
 * Checks the report classes. The same filled report is exported to CSV, ODS and PDF, and each
 * output is parsed back. Another fact checks where exports land by success state, with registry
 * placeholders in directories and copies to a secondary directory. Defaults are round-tripped
 * through a settings file, and configuration panels must show the defaults and write edits back.
 * Filled builds the shared sample report, TempDir gives each export a fresh directory that is
 * removed in finally, and Fields collects editable controls in layout order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DrareNo;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using Ionic.Zip;
using iTextSharp.text.pdf;
using Xunit;

namespace Tests
{
    public class ReportTests
    {
        static string TempDir()
        {
            // A random name under the temp path gives a separate directory on each call.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Title, subtitle, operator, introduction, conclusion and two tables; the second
        /// row of "results" lacks its "unit" column.</summary>
        static T Filled<T>() where T : AbstractReport, new()
        {
            // The generic constructor constraint lets the same content fill CSV, ODS and PDF
            // reports alike.
            var report = new T { ReportTitle = "Bench report", ReportSubTitle = "Calibration", OperatorName = "Alice",
                ReportIntroduction = "Introduction text", ReportConclusion = "Conclusion text" };
            ReportTable results = report.CreateTable("results", "Results");
            results.AddColumn("name", "Name");
            results.AddColumn("value", "Value");
            results.AddColumn("unit", "Unit");
            string[][] rows = { new[] { "gain", "1.25", "V" }, new[] { "offset", "0.5", null }, new[] { "span", "12", "mA" } };
            foreach (string[] r in rows)
            {
                ReportGroup row = results.CreateRow();
                row.SetValue("name", r[0]);
                row.SetValue("value", r[1]);
                // The offset row never sets its unit, which leaves that column absent rather than
                // empty.
                if (r[2] != null)
                    row.SetValue("unit", r[2]);
            }
            ReportTable ids = report.CreateTable("ids", "Identification");
            ids.AddColumn("key", "Key");
            ids.AddColumn("text", "Text");
            foreach (string k in new[] { "serial", "firmware" })
            {
                ReportGroup row = ids.CreateRow();
                row.SetValue("key", k);
                row.SetValue("text", k + "-42");
            }
            return report;
        }

        [Fact]
        public void ReportExportsToCsvOdsAndPdf()
        {
            string dir = TempDir();
            try
            {
                var filled = Filled<CsvReport>();
                // A padded nickname names the trimmed one; a column the row lacks reads as null.
                ReportGroup offset = filled.GetTable("results").Rows[1];
                Assert.Equal(("0.5", null), (offset.GetValue(" value "), offset.GetValue("unit")));
                string csv = File.ReadAllText(filled.ExportToFile(dir), Encoding.UTF8);
                // Title and operator appear as label;value lines, each table row ends with a
                // separator, and the absent unit gives an empty field.
                foreach (string line in new[] { "Title;Bench report", "Operator;Alice", "Introduction text", "Name;Value;Unit;", "gain;1.25;V;", "offset;0.5;;", "serial;serial-42;", "Conclusion text" })
                    Assert.Contains(line, csv);

                var odsReport = Filled<OdsReport>();
                // The comma text is kept as written: the cell shows "1,5" and gets no
                // office:value, unlike 1.25 and 0.5.
                odsReport.GetTable("results").Rows[2].SetValue("value", "1,5");   // a decimal comma
                string ods = odsReport.ExportToFile(dir);
                Assert.EndsWith(".ods", ods);
                using (ZipFile zip = ZipFile.Read(ods))
                {
                    // An ODS file is a zip archive; it must contain the manifest, and content.xml
                    // holds the tables.
                    Assert.NotNull(zip["META-INF/manifest.xml"]);
                    var content = new MemoryStream();
                    zip["content.xml"].Extract(content);
                    content.Position = 0;
                    var doc = new XmlDocument();
                    doc.Load(content);
                    var ns = new XmlNamespaceManager(doc.NameTable);
                    ns.AddNamespace("table", OdsReport.XMLNS_TABLE);
                    ns.AddNamespace("office", OdsReport.XMLNS_OFFICE);
                    // Flattens each row of the named table, header included, into its cell texts
                    // joined by semicolons.
                    string[] Rows(string name) => doc.SelectNodes("//table:table[@table:name='" + name + "']/table:table-row", ns).Cast<XmlNode>()
                        .Select(r => string.Join(";", r.SelectNodes("table:table-cell", ns).Cast<XmlNode>().Select(c => c.InnerText))).ToArray();
                    Assert.Equal(2, doc.SelectNodes("//table:table", ns).Count);
                    Assert.Equal(new[] { "Name;Value;Unit", "gain;1.25;V", "offset;0.5;", "span;1,5;mA" }, Rows("Results"));
                    Assert.Equal(new[] { "1.25", "0.5" }, doc.SelectNodes("//table:table-cell/@office:value", ns).Cast<XmlNode>().Select(v => v.Value));
                    Assert.Equal(new[] { "Key;Text", "serial;serial-42", "firmware;firmware-42" }, Rows("Identification"));
                }

                string pdf = Filled<PdfReport>().ExportToFile(dir);
                var reader = new PdfReader(pdf);
                // The page content streams are read raw as ASCII. Literal PDF strings are written
                // in parentheses, hence the search for "(" + s + ")".
                string text = string.Concat(Enumerable.Range(1, reader.NumberOfPages).Select(p => Encoding.ASCII.GetString(reader.GetPageContent(p))));
                foreach (string s in new[] { "Bench report", "Calibration", "Alice", "Introduction text", "Results", "offset", "mA", "Identification", "firmware-42", "Conclusion text" })
                    Assert.Contains("(" + s + ")", text);
                // Closing the reader releases the file so the directory can be deleted in finally.
                reader.Close();
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void ExportToFileSortsByStateResolvesRegistryKeysAndCopiesAsConfigured()
        {
            // The registry base key is redirected to a test key and restored in finally, so the
            // values written here stay apart from other settings.
            string root = TempDir(), saved = RegistryToolkit.BaseKey;
            RegistryToolkit.BaseKey = @"Software\DrareNo\ReportTests";
            try
            {
                RegistryToolkit.WriteValue("reportRoot", root);
                RegistryToolkit.WriteValue("bench", "bench1");
                var report = Filled<CsvReport>();
                report.OutputName = "Output";
                // The braced names are placeholders that resolve from the registry values written
                // above, giving root/bench1/primary.
                report.PrimaryDirectory = Path.Combine("{reportRoot}", "{bench}", "primary");
                report.SecondaryDirectory = Path.Combine(root, "history");
                // Passed reports are copied straight into the secondary directory, and failed ones
                // into its Failed subdirectory.
                report.SuccessfulCopyBehavior = AbstractFileReport.CopyBehavior.BASE_COPY;
                report.FailedCopyBehavior = AbstractFileReport.CopyBehavior.SUBDIR_COPY;

                report.ReportSuccess = AbstractReport.ReportSuccessState.SUCCESS;
                string passed = report.ExportToFile();
                // A SUCCESS report lands in the Passed folder under the resolved primary
                // directory. Its name is the output name, an underscore and 14 digits.
                Assert.Equal(Path.Combine(root, "bench1", "primary", "Passed"), Path.GetDirectoryName(passed));
                Assert.Matches(@"^Output_\d{14}\.csv$", Path.GetFileName(passed));
                // BASE_COPY leaves exactly one copy in the history root.
                Assert.Single(Directory.GetFiles(Path.Combine(root, "history")));

                report.ReportSuccess = AbstractReport.ReportSuccessState.FAILURE;
                string failed = report.ExportToFile();
                Assert.Equal(Path.Combine(root, "bench1", "primary", "Failed"), Path.GetDirectoryName(failed));
                // A FAILURE report goes to Failed, and SUBDIR_COPY copies it into history/Failed.
                Assert.Single(Directory.GetFiles(Path.Combine(root, "history", "Failed")));

                report.FailedCopyBehavior = AbstractFileReport.CopyBehavior.DO_NOT_COPY;
                report.ExportToFile();
                // With DO_NOT_COPY the third export adds no copy, so both secondary folders still
                // hold one file each.
                Assert.Single(Directory.GetFiles(Path.Combine(root, "history", "Failed")));
                Assert.Single(Directory.GetFiles(Path.Combine(root, "history")));
            }
            finally
            {
                RegistryToolkit.RemoveValue("reportRoot");
                RegistryToolkit.RemoveValue("bench");
                RegistryToolkit.BaseKey = saved;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ReportDefaultsSurviveToXmlThenFromXml()
        {
            string file = Path.GetTempFileName();
            // The <, & and quote characters check XML escaping through the round trip.
            var a = new PdfReport { DefaultTitle = "T <R&D>", DefaultSubTitle = "S", DefaultOperatorName = "Bob", DefaultIntroduction = "I", DefaultConclusion = "C",
                DefaultOutputName = "Out", DefaultPrimaryDirectory = "/data/R&D \"reports\"", DefaultSecondaryDirectory = "/data/history",
                FailedSubdirectory = "KO", FailedCopyBehavior = AbstractFileReport.CopyBehavior.SUBDIR_COPY };
            a.Export(file);
            Assert.Contains("<device type=\"Generic|PDF Report\"", File.ReadAllText(file, Encoding.Unicode));
            var b = new PdfReport();
            b.Import(file);
            File.Delete(file);
            // After ClearState, the current title, operator, directories and other values are
            // expected to equal the imported defaults.
            b.ClearState();
            Assert.Equal(("T <R&D>", "S", "Bob", "I", "C"), (b.ReportTitle, b.ReportSubTitle, b.OperatorName, b.ReportIntroduction, b.ReportConclusion));
            Assert.Equal(("Out", "/data/R&D \"reports\"", "/data/history", "KO", AbstractFileReport.CopyBehavior.SUBDIR_COPY),
                (b.OutputName, b.PrimaryDirectory, b.SecondaryDirectory, b.FailedSubdirectory, b.FailedCopyBehavior));
        }

        /// <summary>
        /// Collects text boxes and combo boxes depth first in Controls order, without descending
        /// into them; the expected arrays below depend on this order.
        /// </summary>
        static List<Control> Fields(Control c)
        {
            var list = new List<Control>();
            foreach (Control child in c.Controls)
                if (child is TextBox || child is ComboBox) list.Add(child);
                else list.AddRange(Fields(child));
            return list;
        }

        [Fact]
        public void ReportPanelsShowAndChangeTheDefaults()
        {
            var report = new CsvReport { DefaultTitle = "T", DefaultSecondaryDirectory = "/h", SuccessfulCopyBehavior = AbstractFileReport.CopyBehavior.BASE_COPY };
            List<ConfigurationPanel> panels = report.GetConfigurationPanels();
            // Four panels are returned. Information is skipped, and the other three are each
            // populated, edited and validated in turn.
            Assert.Equal(new[] { "Information", "Default values", "Primary output", "Secondary output" }, panels.Select(p => p.InternalTitle));
            // shown holds each panel's field texts after Populate, and typed holds what is then
            // entered. In the defaults panel the fields run conclusion, introduction, operator,
            // subtitle, title, and the unset subtitle shows as REPORT.
            string[][] shown = { new[] { "", "", "", "REPORT", "T" }, new[] { "Report", report.DefaultPrimaryDirectory, "", "Passed", "Failed" }, new[] { "/h", "DO_NOT_COPY", "BASE_COPY", "DO_NOT_COPY" } };
            string[][] typed = { new[] { "Co", "In", "Op", "S2", "T2" }, new[] { "Out", "/p", "Undef", "OK", "KO" }, new[] { "/h2", "SUBDIR_COPY", "DO_NOT_COPY", "BASE_COPY" } };
            for (int i = 0; i < 3; i++)
            {
                ConfigurationPanel panel = panels[i + 1];
                panel.Populate(report);
                List<Control> fields = Fields(panel);
                Assert.Equal(shown[i], fields.Select(f => f.Text));
                for (int j = 0; j < fields.Count; j++)
                    if (fields[j] is ComboBox box) box.SelectedItem = typed[i][j]; else fields[j].Text = typed[i][j];
                // Validate writes the edited fields back into the report before the next panel is
                // populated.
                panel.Validate(report);
            }
            Assert.Equal(new[] { "T2", "S2", "Op", "In", "Co", "Out", "/p", "Undef", "OK", "KO", "/h2" },
                new[] { report.DefaultTitle, report.DefaultSubTitle, report.DefaultOperatorName, report.DefaultIntroduction, report.DefaultConclusion,
                    report.DefaultOutputName, report.DefaultPrimaryDirectory, report.UndefinedSubdirectory, report.SuccessfulSubdirectory, report.FailedSubdirectory, report.DefaultSecondaryDirectory });
            // The copy behaviours follow the panel order undefined, successful, failed. They went
            // from DO_NOT_COPY, BASE_COPY, DO_NOT_COPY to SUBDIR_COPY, DO_NOT_COPY, BASE_COPY.
            Assert.Equal(new[] { AbstractFileReport.CopyBehavior.SUBDIR_COPY, AbstractFileReport.CopyBehavior.DO_NOT_COPY, AbstractFileReport.CopyBehavior.BASE_COPY },
                new[] { report.UndefinedCopyBehavior, report.SuccessfulCopyBehavior, report.FailedCopyBehavior });
        }
    }
}
