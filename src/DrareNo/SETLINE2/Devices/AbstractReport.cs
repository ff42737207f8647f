namespace DrareNo.SETLINE2.Devices
{
	using System.Collections.Generic;
	using System;
	using System.IO;
	using DrareNo.SETLINE2;
	using System.Windows.Forms;
	using System.Xml;
	using System.Security;
	using Ionic.Zip;

	/// <summary>Abstract class for most SETLINE2 report classes.</summary>
	public abstract class AbstractReport : InteractiveObject
	{
		/// <summary>Most default title.</summary>
		public const string DEFAULT_TITLE = "DRARENO";

		/// <summary>Most default subtitle: <c>REPORT</c>.</summary>
		public const string DEFAULT_SUB_TITLE = "REPORT";

		/// <summary>Default operator name: <see cref="System.Environment.UserName"/>.</summary>
		public readonly string DEFAULT_OPERATOR_NAME = Environment.UserName;

		/// <summary>Default report title. This value is initialized with <see cref="AbstractReport.DEFAULT_TITLE"/>, then by value read in XML file if specified.</summary>
		private string defaultTitle;

		/// <summary>Default subtitle. This value is initialized with <see cref="AbstractReport.DEFAULT_SUB_TITLE"/>, then by value read in XML file if specified.</summary>
		private string defaultSubTitle;

		/// <summary>Default operator name. This value is initialized with value read in XML file if specified.</summary>
		private string defaultOperatorName;

		/// <summary>Default introduction. This value is initialized with value read in XML file if specified.</summary>
		private string defaultIntroduction;

		/// <summary>Default conclusion. This value is initialized with value read in XML file if specified.</summary>
		private string defaultConclusion;

		/// <summary>The title of the report, that is appended to the top.</summary>
		private string reportTitle;

		/// <summary>The subtitle of the report, that is appended to the top.</summary>
		private string reportSubTitle;

		/// <summary>The date of the report, that is appended to the top.</summary>
		private string reportDate;

		/// <summary>The time of the report, that is appended to the top.</summary>
		private string reportTime;

		/// <summary>The name of the operator, that is appended to the top.</summary>
		private string operatorName;

		/// <summary>The introduction of the report, that is appended to the bottom.</summary>
		private string reportIntroduction = null;

		/// <summary>The conclusion of the report, that is appended to the bottom.</summary>
		private string reportConclusion = null;

		/// <summary>The success computed from measurements</summary>
		private ReportSuccessState reportSuccess = ReportSuccessState.UNDEFINED;

		/// <summary>Tables of the report.</summary>
		private List<ReportTable> reportTables;

		/// <summary>Menu that exports the report to printer.</summary>
		private readonly ToolStripMenuItem printReportMenuItem;

		/// <summary>Sets the all necessary timestamps in both file and report.</summary>
		public AbstractReport(): base()
		{
			// The menu item is built once per instance and handed out by MenuItems, so the same
			// item is returned on every call rather than a new one each time.
			printReportMenuItem = new ToolStripMenuItem("Print report", null, new EventHandler(printReportMenu_Click));

			this.defaultTitle = DEFAULT_TITLE;
			this.defaultSubTitle = DEFAULT_SUB_TITLE;
			this.defaultOperatorName = "";
			this.defaultIntroduction = "";
			this.defaultConclusion = "";

			reportTables = new List<ReportTable>();
			// ClearState runs from the constructor, so reportTables must already exist here;
			// moving the list creation below this call would make Clear throw.
			ClearState();
		}

		/// <summary>Creates a string representing the current timestamp, formatted as in <c>yyyyMMddHHmmss</c>.</summary>
		/// <returns>A string representing the time of the operation. Will be appended to the files and outputs.</returns>
		public static string Timestamp
		{
			get { return DateTime.Now.ToString("yyyyMMddHHmmss"); }
		}

		/// <summary>Clears the state of this instance.</summary>
		public override void ClearState()
		{
			// Base state is cleared first, then every current field is reset from its default, so
			// a later load of defaults only takes effect at the next ClearState.
			base.ClearState();

			reportTitle = defaultTitle;

			reportSubTitle = defaultSubTitle;

			// An empty or missing configured operator falls back to the Windows user name captured
			// when the instance was created.
			if (string.IsNullOrEmpty(defaultOperatorName))
				operatorName = DEFAULT_OPERATOR_NAME;
			else
				operatorName = defaultOperatorName;

			reportIntroduction = defaultIntroduction;

			reportConclusion = defaultConclusion;
			
			// Tables are dropped from the list, but their event handlers stay attached, so a
			// cleared table can still mark the report as modified.
			reportTables.Clear();
			
			// Date and time are restamped on every clear, so a report reused for a new test gets
			// the time of the reset, not of construction.
			SetDateAndTime();

			reportSuccess = ReportSuccessState.UNDEFINED;
		}

		/// <summary>Serializes the report</summary>
		/// <param name="dstFile"></param>
		/// <param name="output"></param>
		protected override void XMLTags(string dstFile, StreamWriter output)
		{
			base.XMLTags(dstFile, output);
			// Values are XML escaped, so a default containing markup characters is written as
			// text into the file.
			string tag = string.Format("<title>{0}</title>", SecurityElement.Escape(DefaultTitle));
			output.WriteLine(tag);

			tag = string.Format("<subtitle>{0}</subtitle>", SecurityElement.Escape(DefaultSubTitle));
			output.WriteLine(tag);

			tag = string.Format("<operator>{0}</operator>", SecurityElement.Escape(DefaultOperatorName));
			output.WriteLine(tag);

			tag = string.Format("<introduction>{0}</introduction>", SecurityElement.Escape(DefaultIntroduction));
			output.WriteLine(tag);
			
			tag = string.Format("<conclusion>{0}</conclusion>", SecurityElement.Escape(DefaultConclusion));
			output.WriteLine(tag);
		}

		/// <summary>Loads specific tags</summary>
		/// <param name="srcFile"></param>
		/// <param name="input"></param>
		protected override void XMLTag(string srcFile, XmlReader input)
		{
			// Names not matched here are ignored silently; this override does not pass unknown
			// tags on to the base class.
			if (input.Name == "title")
				DefaultTitle = input.ReadElementContentAsString();
			else if (input.Name == "subtitle")
				DefaultSubTitle = input.ReadElementContentAsString();
			else if (input.Name == "operator")
				DefaultOperatorName = input.ReadElementContentAsString();
			else if (input.Name == "introduction")
				DefaultIntroduction = input.ReadElementContentAsString();
			else if (input.Name == "conclusion")
				DefaultConclusion = input.ReadElementContentAsString();
		}

		/// <summary>Returns the panels used to configure report.</summary>
		/// <returns><list type="bullet">
		/// <item><see cref="DrareNo.SETLINE2.Devices.AbstractReportDefaultsPanel"/></item>
		/// </list></returns>
		public override List<ConfigurationPanel> GetConfigurationPanels()
		{
			List<ConfigurationPanel> panel=base.GetConfigurationPanels();
			panel.Add(new AbstractReportDefaultsPanel());
			return panel;
		}

		/// <summary>Returns the menu items specific to that class.</summary>
		public override ToolStripItem[] MenuItems
		{
			get { return new ToolStripItem[] { printReportMenuItem}; }
		}

		/// <summary>Registers a new table in the report. Note that table order in report is the register order.</summary>
		/// <param name="nickname">Table name.</param>
		/// <param name="title">Table title.</param>
		/// <returns>The newly registered table.</returns>
		public ReportTable CreateTable(string nickname, string title)
		{
			// Nicknames must be unique within a report; lookup is by exact, case-sensitive string
			// equality.
			if (GetTable(nickname) != null)
				throw new InvalidOperationException("nickname \"" + nickname + "\" already in use");

			ReportTable t = new ReportTable(nickname, title);
			// Tables keep registration order, which is the order they appear in the report.
			reportTables.Add(t);

			// The report listens to each table it owns, so any change inside a table raises the
			// configuration state below.
			t.AddReportTableEventHandler(ReportTableEventOccured);
			

			StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");

			return t;
		}

		/// <summary>Deletes a table in the report.</summary>
		/// <param name="nickname">Table name.</param>
		public void DeleteTable(string nickname)
		{
			ReportTable t = GetTable(nickname);
			if (t == null)
				throw new InvalidOperationException("nickname \"" + nickname + "\" not in use");

			// The handler is detached after removal, then the modified notice is raised directly
			// because the table can no longer raise it itself.
			reportTables.Remove(t);

			t.RemoveReportTableEventHandler(ReportTableEventOccured);

			ReportTableEventOccured(t);
		}

		/// <summary>Clones a report table.</summary>
		/// <param name="source">The table to clone.</param>
		/// <returns>The newly registered table.</returns>
		public ReportTable CloneTable(ReportTable source)
		{
			// A null source is not an error; the caller just gets null back and nothing is
			// registered.
			if (source == null)
				return null;

			if (GetTable(source.Nickname) != null)
				throw new InvalidOperationException("nickname \"" + source.Nickname + "\" already in use");

			// The copy keeps the source nickname, so cloning a table already in this report is
			// refused by the check above.
			ReportTable t = new ReportTable (source.Nickname, source.Title);
			t.CloneTable(source);

			reportTables.Add(t);

			t.AddReportTableEventHandler(ReportTableEventOccured);

			StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");

			return t;
		}

		/// <summary>Throws event when a contained table has been modified.</summary>
		/// <param name="source">The table that called this method.</param>
		private void ReportTableEventOccured(ReportTable source)
		{
			StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
		}

		/// <summary>Returns a table with matching nickname.</summary>
		/// <param name="nickname">The table nickname.</param>
		/// <returns></returns>
		public ReportTable GetTable(string nickname)
		{
			foreach (ReportTable t in reportTables)
				if (t.Nickname == nickname)
					return t;

			return null;
		}

		/// <summary>Event called on report exportation to printer.</summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void printReportMenu_Click(object sender, EventArgs e)
		{
			ExportToPrinter(true);
		}

		/// <summary>Prints the report</summary>
		/// <param name="showOptions"></param>
		public void ExportToPrinter(bool showOptions)
		{
			ExportToPrinterImpl(showOptions);
		}

		/// <summary>Abstract method called by <see cref="AbstractReport.ExportToPrinter(bool)" /> to specialize the report.</summary>
		/// <param name="showOptions"></param>
		protected abstract void ExportToPrinterImpl(bool showOptions);

		/// <summary>Sets the date and time fields.</summary>
		protected void SetDateAndTime()
		{
			DateTime d = DateTime.Now;
			// D and T use the current culture, so the stored date and time strings follow the
			// machine's regional settings.
			reportDate = string.Format("{0:D}", d);
			reportTime = string.Format("{0:T}", d);
		}

		#region Properties
		/// <summary>Returns the list of tables.</summary>
		protected List<ReportTable> ReportTables { get { return reportTables; } }

		/// <summary>Gets or sets the current report title.</summary>
		/// <remarks>Notifies IOStateKeys.CONFIGURATION</remarks>
		public string ReportTitle
		{
			get { return reportTitle; }
			set
			{
				reportTitle = value;
				StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
			}
		}

		/// <summary>Gets or sets the report title default value.</summary>
		internal string DefaultTitle
		{
			get { return defaultTitle; }
			// Default setters raise no state change, since they only matter at the next
			// ClearState.
			set { defaultTitle = value; }
		}

		/// <summary>Gets or sets the current report subtitle.</summary>
		/// <remarks>Notifies IOStateKeys.CONFIGURATION</remarks>
		public string ReportSubTitle
		{
			get { return reportSubTitle; }
			set
			{
				reportSubTitle = value;
				StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
			}
		}

		/// <summary>Gets or sets the report sub title default value.</summary>
		internal string DefaultSubTitle
		{
			get { return defaultSubTitle; }
			set { defaultSubTitle = value; }
		}

		/// <summary>Gets or sets the current date report.</summary>
		/// <remarks>Notifies IOStateKeys.CONFIGURATION</remarks>
		public string ReportDate
		{
			get { return reportDate; }
			set
			{
				reportDate = value;
				StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
			}
		}

		/// <summary>Gets or sets the current report time.</summary>
		/// <remarks>Notifies IOStateKeys.CONFIGURATION</remarks>
		public string ReportTime
		{
			get { return reportTime; }
			set
			{
				reportTime = value;
				StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
			}
		}

		/// <summary>Gets or sets the current operator name.</summary>
		public string OperatorName
		{
			get { return operatorName; }
			set
			{
				operatorName = value;
				StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
			}
		}

		/// <summary>Gets or sets the operator name default value.</summary>
		internal string DefaultOperatorName
		{
			get { return defaultOperatorName; }
			set { defaultOperatorName = value; }
		}

		/// <summary>Gets or sets the report introduction.</summary>
		/// <remarks>Notifies IOStateKeys.CONFIGURATION</remarks>
		public string ReportIntroduction
		{
			get { return reportIntroduction; }
			set
			{
				reportIntroduction = value;
				StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
			}
		}

		/// <summary>Gets or sets the report introduction default value.</summary>
		internal string DefaultIntroduction
		{
			get { return defaultIntroduction; }
			set { defaultIntroduction = value; }
		}

		/// <summary>Gets or sets the report conclusion.</summary>
		/// <remarks>Notifies IOStateKeys.CONFIGURATION</remarks>
		public string ReportConclusion
		{
			get { return reportConclusion; }
			set
			{
				reportConclusion = value;
				StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
			}
		}

		/// <summary>Gets or sets the success state.</summary>
		public ReportSuccessState ReportSuccess
		{
			get { return reportSuccess; }
			set
			{
				reportSuccess = value;
				StateProperty.Set(IOStateLevels.NORMAL, IOStateKeys.CONFIGURATION, "Report has been modified");
			}
		}

		/// <summary>Gets or sets the report conclusion default value.</summary>
		internal string DefaultConclusion
		{
			get { return defaultConclusion; }
			set { defaultConclusion = value; }
		}
		#endregion

		/// <summary>
		/// UNDEFINED is the value after every ClearState until something sets success or failure.
		/// </summary>
		public enum ReportSuccessState
		{
			UNDEFINED,
			SUCCESS,
			FAILURE
		}
	}
}
