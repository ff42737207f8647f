/*
 * Builds and shows a plain-text crash report for one or more exceptions. The report text comes
 * from the static GenerateReport, which the constructors call once to fill textBox1. Native DLL
 * paths registered beforehand through DllImport are kept in a static list shared by every report,
 * and each one is listed with its machine type. On load, the placeholder "contact@email" in the
 * rich-text message is replaced with the branded support address. The buttons close the dialog,
 * copy the report to the clipboard, or open a mail to that address containing the message and the
 * report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace DrareNo
{
    public partial class CrashReport : Form
    {
        /// <summary>
        /// Exceptions to report, set once by a constructor; the list constructor stores the
        /// caller's list itself.
        /// </summary>
        private readonly List<Exception> exceptions;

        public static string Title
        {
            // A null or empty dialogTitle falls back to "CrashReport", so the window never gets a
            // blank caption.
            get
            {
                if (string.IsNullOrEmpty(dialogTitle))
                    return "CrashReport";
                else
                    return dialogTitle;
            }

            set
            {
                dialogTitle = value;
            }
        }

        private static readonly List<string> nativeDlls = new List<string>();
        private static string dialogTitle = null;

        /// <summary>
        /// Registers a native DLL so later reports include its resolved path and machine type; a
        /// path already in the list is skipped, and any failure while resolving it is swallowed so
        /// registration never throws.
        /// </summary>
        public static void DllImport(string nativeDll)
        {
            try
            {
                string nativeDllPath = SystemToolkit.DllImportPath(nativeDll);

                if (!nativeDlls.Contains(nativeDllPath))
                    nativeDlls.Add(nativeDllPath);
            }
            catch { }
        }

        public CrashReport(Exception e)
        {
            exceptions = new List<Exception>();
            exceptions.Add(e);

            // InitializeComponent must run first because it creates textBox1, which
            // InitializeReport fills.
            InitializeComponent();
            this.Text = Title;
            InitializeReport();
        }

        public CrashReport(List<Exception> e)
        {
            exceptions = e;

            InitializeComponent();
            this.Text = Title;

            InitializeReport();
        }

        private void InitializeReport()
        {
            string report = GenerateReport(exceptions);
            textBox1.Text = report;
        }

        /// <summary>
        /// Writes tab-separated header lines, then one line per registered native DLL, then each
        /// exception's chain. For each exception, a dashed separator comes first, then type,
        /// message and stack trace for the exception and each InnerException in turn, until the
        /// chain ends at null.
        /// </summary>
        public static string GenerateReport(List<Exception> exceptions)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Company:\t");
            sb.Append(Application.CompanyName);
            sb.AppendLine();

            sb.Append("ProductName:\t");
            sb.Append(Application.ProductName);
            sb.AppendLine();

            sb.Append("ProductVersion:\t");
            sb.Append(Application.ProductVersion);
            sb.AppendLine();

            var entryAssembly = Assembly.GetEntryAssembly();

            sb.Append("CodeBase:\t");
            sb.Append(entryAssembly.CodeBase);
            sb.AppendLine();

            sb.Append("OS version:\t");
            sb.Append(Environment.OSVersion.ToString());
            sb.AppendLine();

            sb.Append("Architecture:\t");
            if (SystemToolkit.IsOS64Bit())
                sb.Append("64 bits");
            else
                sb.Append("32 bits");
            sb.AppendLine();

            sb.Append("CLR version:\t");
            sb.Append(Environment.Version.ToString());
            sb.AppendLine();


            foreach (string n in nativeDlls)
            {
                try
                {
                    sb.Append(n);
                    sb.Append(" --> ");
                    // If GetMachineType throws, the path and arrow are already written, so the
                    // catch only ends that line.
                    sb.Append(SystemToolkit.GetMachineType(n).ToString());
                    sb.AppendLine();
                }
                catch
                {
                    sb.AppendLine();
                }
            }


            foreach (Exception e in exceptions)
            {
                sb.AppendLine("---------------------------------------");

                Exception current = e;

                while (current != null)
                {
                    sb.Append(current.GetType().FullName).Append(": ");
                    sb.Append(current.Message);
                    sb.AppendLine();
                    sb.Append(current.StackTrace);
                    sb.AppendLine();

                    current = current.InnerException;
                }
            }

            return sb.ToString();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(textBox1.Text);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // The mail body joins the displayed message and the report text with a blank line
            // between them.
            string supportEmailAddress = BrandManager.GetString("SUPPORT_EMAIL_ADDRESS");
            SystemToolkit.Mailto(supportEmailAddress, Text, richTextBox1.Text + "\r\n\r\n" + textBox1.Text);
        }

        private void CrashReport_Load(object sender, EventArgs e)
        {
            string supportEmailAddress = BrandManager.GetString("SUPPORT_EMAIL_ADDRESS");
            string text = richTextBox1.Text;
            // Swaps in the real support address wherever the placeholder appears in the message;
            // the message is otherwise unchanged.
            string newText = text.Replace("contact@email", supportEmailAddress);

            richTextBox1.Text = newText;
        }

        private void CrashReport_Shown(object sender, EventArgs e)
        {

        }
    }
}
