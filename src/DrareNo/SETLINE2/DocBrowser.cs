/*
 * Wraps a document path as an activity that shows it in a browser panel, saves it to and loads it
 * from the workspace XML, and takes its title from the path's last segment. Setting File is the
 * only way the path, the panel and the title get updated, and loading goes through that same
 * setter.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	public class DocBrowser : Activity
	{
		public	const string ACTIVITY_NAME = "doc_browser";
		private readonly DocBrowserUI docBrowserUI;
		private string docPath = null;
		
		public DocBrowser() : base()
		{
			this.docBrowserUI = new DocBrowserUI(this);
		}

		public DocBrowser(string path) : this()
		{
			File = path;
		}
		
		/// <summary>
		/// Keeps the text after the last '/' or '\'. For example, "docs/help/index.html" gives
		/// "index.html", and a name with no separator comes back unchanged.
		/// </summary>
		private string DocName(string url)
		{
			int lastIndexOfSep = url.LastIndexOfAny(new char[]{'\\', '/'});
			if (lastIndexOfSep == -1)
			{
				return url;
			}
			else
			{
				return url.Substring(lastIndexOfSep + 1);
			}
		}

		public string File
		{
			// A null value reaches DocName and fails in LastIndexOfAny, after the path field and
			// the panel have already been updated.
			set
			{
				this.docPath = value;
				this.docBrowserUI.File = value;
				InstanceTitle = DocName(value);
			}
		}

		protected override void WriteXML(string dstFile, StreamWriter output)
		{
			// Despite its name, this holds the directory of the destination file, which FileToXML
			// receives as the base for the document path.
			string fileName = System.IO.Path.GetDirectoryName(dstFile);
			string xml = XMLToolkit.FileToXML(fileName, this.docPath,
				"document");
			output.WriteLine(xml);
		}
		
		protected override void ReadXML(string srcFile, XmlReader input)
		{
			// Only a "document" element is read, and elements with any other name are skipped
			// without error.
			switch (input.Name)
			{
				case "document" :
					string fileName
								= XMLToolkit.XMLToFile(
						System.IO.Path.GetDirectoryName(srcFile), input);
					this.File = fileName;
					break;
			}
		}

		public override Control ActivityUI
		{
			get
			{
				return this.docBrowserUI;
			}
		}
		
		public override string BaseTitle
		{
			get
			{
				return "Browser";
			}
		}

		protected override string XmlTagName
		{
			get { return ACTIVITY_NAME; }
		}
		
		public override string ActivityContext
		{
			get
			{
				// Stays null until File has been set.
				return this.docPath;
			}
		}
		
		public override bool IsActivitySafeToClose
		{
			get { return true; }
		}

		public override bool IsActivitySafeToSwitch
		{
			get { return true; }
		}

		public override bool MultipleInstancesAllowed
		{
			get { return false; }
		}
		
		public override bool TiedToAnObject
		{
			get { return false; }
		}
		
		public override void Dispose()
		{
		}
		
		public override bool RemoveFromActivity(object[] objects, bool vetoable)
		{
			return true;
		}
	}
}
