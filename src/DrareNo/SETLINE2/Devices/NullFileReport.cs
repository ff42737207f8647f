using System.IO;

namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// A file report that only holds tables (a device prints its configuration into it, and the
	/// tables are then merged into another report); exporting it writes nothing.
	/// </summary>
	public class NullFileReport : AbstractFileReport
	{
		protected override string ExportToFileImpl(string dir, string file)
		{
			return Path.Combine(dir, file);
		}

		protected override void ExportToPrinterImpl(bool showOptions)
		{
		}

		public override string FileExtension
		{
			get { return ""; }
		}

		public override string Manufacturer
		{
			get { return "Generic"; }
		}

		public override string ProductDesignation
		{
			get { return "Null Report"; }
		}
	}
}
