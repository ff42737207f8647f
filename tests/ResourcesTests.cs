/*
 * Tests that translation tables and resource strings have English text, that a brand's resources
 * override the defaults, that registry values round-trip, and that the crash report dialog shows
 * an exception and a support address. The crash report test runs this test assembly in a second
 * AppDomain. There, Main builds the dialog, stores the texts of its controls as domain data, and
 * returns an exit code. The test then reads that data back before it unloads the domain.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DrareNo;
using Jalnerix.BLOG.Devices;
using TRANSLATIONS;
using Xunit;

// WinForms tests share one display, mouse and message loop: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryTranslationKeyHasEnglishText()
        {
            // The second call checks that the format argument fills the key's placeholder, giving
            // "Alarm 2".
            Assert.Equal("Please wait...", Trad.GetString("APP_PLEASE_WAIT"));
            Assert.Equal("Alarm 2", Trad.GetString("ZENRETIX_ALARM_ID", 2));
            // Every static non-public string property of Strings must be non-empty; the property
            // name is the failure message, so it names the empty key.
            foreach (PropertyInfo p in typeof(Strings).GetProperties(BindingFlags.Static | BindingFlags.NonPublic).Where(p => p.PropertyType == typeof(string)))
                Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name);

            Trad trad = new Trad(System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal("Online", trad.diverse(Trad.miscellaneous.ONLINE));
            int tables = 0;
            // Any public instance method of Trad that takes a single enum parameter counts as a
            // translation table, and it is called with every value of that enum.
            foreach (MethodInfo m in typeof(Trad).GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] args = m.GetParameters();
                if (args.Length != 1 || !args[0].ParameterType.IsEnum)
                    continue;
                tables++;
                foreach (object key in Enum.GetValues(args[0].ParameterType))
                    Assert.False(string.IsNullOrEmpty((string)m.Invoke(trad, new[] { key })), m.Name + "." + key);
            }
            // Pins the number of tables, so adding or removing a one-enum method on Trad fails
            // here until this count is updated.
            Assert.Equal(15, tables);
        }

        [Fact]
        public void BrandOverridesTheDefaultAndFallsBackForMissingKeys()
        {
            // Before Override the default brand answers; after it, keys found in Branding's
            // resources win, and both bitmaps must still resolve.
            Assert.Equal("DrareNo", BrandManager.GetString("COMPANY_NAME"));
            BrandManager.Override(Branding.ResourceManager);
            Assert.Equal("JALNERIX", BrandManager.GetString("COMPANY_NAME"));
            Assert.Equal(Branding.SUPPORT_EMAIL_ADDRESS, BrandManager.GetString("SUPPORT_EMAIL_ADDRESS"));
            Assert.NotNull(BrandManager.GetBitmap("companyIcon"));
            Assert.NotNull(BrandManager.GetBitmap("bigLogo"));
        }

        [Fact]
        public void RegistryValueRoundTripsUnderTheBaseKey()
        {
            RegistryToolkit.BaseKey = @"Software\DrareNo\Tests";
            RegistryToolkit.WriteValue("answer", "42");
            Assert.Equal("42", RegistryToolkit.ReadValue("answer"));
            RegistryToolkit.RemoveValue("answer");
            // A removed value reads back as null, not as an empty string.
            Assert.Null(RegistryToolkit.ReadValue("answer"));
        }

        [Fact]
        public void CrashReportShowsTheExceptionAndTheSupportAddress()
        {
            // CrashReport reads the entry assembly, which only a program has: Main runs it in a
            // domain of its own, as the program's start would.
            AppDomain domain = AppDomain.CreateDomain("crash", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // ExecuteAssembly runs Main below inside the new domain (Main ignores the
                // argument) and returns its exit code; 0 means the button panel held three
                // controls.
                Assert.Equal(0, domain.ExecuteAssembly(typeof(ResourcesTests).Assembly.Location, new[] { "crash-report" }));
                // GetData reads the strings that Main stored with SetData in that same domain.
                Assert.Contains("System.InvalidOperationException: boom", (string)domain.GetData("details"));
                Assert.Contains("support@example.invalid", (string)domain.GetData("intro"));
                Assert.DoesNotContain("contact@email", (string)domain.GetData("intro"));
            }
            finally
            {
                // The domain is unloaded in finally, so the dialog's domain goes away even when an
                // assertion fails.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Entry point used only by the crash report test. Show followed by DoEvents lets the form
        /// create and lay out its controls before their texts are read. Each Single() throws unless
        /// exactly one control of that type exists, and that exception makes ExecuteAssembly fail.
        /// </summary>
        public static int Main(string[] args)
        {
            using (CrashReport report = new CrashReport(new InvalidOperationException("boom")))
            {
                report.Show();
                Application.DoEvents();
                AppDomain.CurrentDomain.SetData("details", report.Controls.OfType<TextBox>().Single().Text);
                AppDomain.CurrentDomain.SetData("intro", report.Controls.OfType<RichTextBox>().Single().Text);
                return report.Controls.OfType<FlowLayoutPanel>().Single().Controls.Count == 3 ? 0 : 1;
            }
        }
    }
}
