/*
 * Two configuration panels edit an AbstractFileReport. Populate copies its settings into the
 * controls, and Validate writes the same properties back in the same order. Both cast the
 * PropertyStub they receive, so any other type throws InvalidCastException. Each panel builds its
 * controls in the constructor through the base's AddText and AddChoice, in the order they appear
 * on screen.
 */
using System;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// Where a file report writes: its default output name and primary folder (used from the next
	/// ClearState) and the subfolders for undefined, successful and failed reports.
	/// </summary>
	public class PrimaryDirectoryOutputPanel : ConfigurationPanel
	{
		private readonly TextBox outputNameBox;
		private readonly TextBox directoryBox;
		private readonly TextBox undefinedBox;
		private readonly TextBox successfulBox;
		private readonly TextBox failedBox;

		public PrimaryDirectoryOutputPanel()
		{
			outputNameBox = AddText("Output name", false);
			directoryBox = AddText("Primary folder", false);
			undefinedBox = AddText("Undefined subfolder", false);
			successfulBox = AddText("Passed subfolder", false);
			failedBox = AddText("Failed subfolder", false);
		}

		/// <summary>
		/// A fixed, untranslated title.
		/// </summary>
		public override string InternalTitle
		{
			get { return "Primary output"; }
		}

		public override void Populate(PropertyStub ps)
		{
			AbstractFileReport report = (AbstractFileReport)ps;
			outputNameBox.Text = report.DefaultOutputName;
			directoryBox.Text = report.DefaultPrimaryDirectory;
			undefinedBox.Text = report.UndefinedSubdirectory;
			successfulBox.Text = report.SuccessfulSubdirectory;
			failedBox.Text = report.FailedSubdirectory;
		}

		public override void Validate(PropertyStub ps)
		{
			AbstractFileReport report = (AbstractFileReport)ps;
			// Each text is stored exactly as typed, with no trimming and no check that the folder
			// exists.
			report.DefaultOutputName = outputNameBox.Text;
			report.DefaultPrimaryDirectory = directoryBox.Text;
			report.UndefinedSubdirectory = undefinedBox.Text;
			report.SuccessfulSubdirectory = successfulBox.Text;
			report.FailedSubdirectory = failedBox.Text;
		}
	}

	/// <summary>
	/// The secondary (history) copy: its default folder and, for undefined, successful and failed
	/// reports, whether and how the copy is made.
	/// </summary>
	public class SecondaryDirectoryOutputPanel : ConfigurationPanel
	{
		private readonly TextBox directoryBox;
		private readonly ComboBox undefinedBox;
		private readonly ComboBox successfulBox;
		private readonly ComboBox failedBox;

		public SecondaryDirectoryOutputPanel()
		{
			directoryBox = AddText("Secondary folder", false);
			undefinedBox = AddChoice("Undefined reports", typeof(AbstractFileReport.CopyBehavior));
			successfulBox = AddChoice("Passed reports", typeof(AbstractFileReport.CopyBehavior));
			failedBox = AddChoice("Failed reports", typeof(AbstractFileReport.CopyBehavior));
		}

		public override string InternalTitle
		{
			get { return "Secondary output"; }
		}

		public override void Populate(PropertyStub ps)
		{
			AbstractFileReport report = (AbstractFileReport)ps;
			directoryBox.Text = report.DefaultSecondaryDirectory;
			// The choice's items are enum names that ToCopyBehavior parses back, so each value is
			// selected by its ToString name.
			undefinedBox.SelectedItem = report.UndefinedCopyBehavior.ToString();
			successfulBox.SelectedItem = report.SuccessfulCopyBehavior.ToString();
			failedBox.SelectedItem = report.FailedCopyBehavior.ToString();
		}

		public override void Validate(PropertyStub ps)
		{
			AbstractFileReport report = (AbstractFileReport)ps;
			report.DefaultSecondaryDirectory = directoryBox.Text;
			report.UndefinedCopyBehavior = ToCopyBehavior(undefinedBox);
			report.SuccessfulCopyBehavior = ToCopyBehavior(successfulBox);
			report.FailedCopyBehavior = ToCopyBehavior(failedBox);
		}

		private static AbstractFileReport.CopyBehavior ToCopyBehavior(ComboBox box)
		{
			// With nothing selected the cast gives null and Enum.Parse throws
			// ArgumentNullException. Names are matched case-sensitively.
			return (AbstractFileReport.CopyBehavior)Enum.Parse(typeof(AbstractFileReport.CopyBehavior), (string)box.SelectedItem);
		}
	}
}
