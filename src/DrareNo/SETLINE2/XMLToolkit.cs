using System.IO;
using System.Security;
using System.Xml;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Saves a reference to a file in a workspace or facade: the file's path relative to the folder
	/// of the document being written, so that a folder moved as a whole keeps its references.
	/// </summary>
	public static class XMLToolkit
	{
		/// <summary>
		/// Gives &lt;tag path="..."/&gt;, the path relative to baseDir when both are on the same root;
		/// a null file gives &lt;tag/&gt;.
		/// </summary>
		public static string FileToXML(string baseDir, string file, string tag)
		{
			if (file == null)
				return string.Format("<{0} />", tag);
			string path = FilesToolkit.GetRelativePath(baseDir, file) ?? Path.GetFullPath(file);
			return string.Format("<{0} path=\"{1}\" />", tag, SecurityElement.Escape(path));
		}

		/// <summary>
		/// Reverse of FileToXML, read on the element: the full path of the file, or null.
		/// </summary>
		public static string XMLToFile(string baseDir, XmlReader input)
		{
			string path = input.GetAttribute("path");
			if (string.IsNullOrEmpty(path))
				return null;
			return Path.GetFullPath(Path.Combine(baseDir, path));
		}
	}
}
