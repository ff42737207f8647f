using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections;
using DrareNo;

namespace DrareNo
{
	/// <summary>
	/// This class contains static methods to manage files and folders
	/// </summary>
	public class FilesToolkit
	{
		#region MD5
		/// <summary>
		/// Returns the MD5 checksum of a file
		/// </summary>
		/// <param name="path">path to the file</param>
		/// <returns></returns>
		public static string GetMD5Hash(string path)
		{
			System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
			// The whole file is read into memory before hashing.
			byte[] bs = File.ReadAllBytes(path);
			bs = x.ComputeHash(bs);
			StringBuilder s = new StringBuilder();
			foreach (byte b in bs)
			{
				// Two lowercase hex digits per byte, so the result is always 32 characters.
				s.Append(b.ToString("x2").ToLower());
			}
			string password = s.ToString();
			return password;
		}
		#endregion MD5
		#region Relative paths
		/// <summary>
		/// Returns the relative path of "path", from baseDir's point of view
		/// </summary>
		/// <param name="refPath">The base directory</param>
		/// <param name="path">The path</param>
		/// <returns></returns>
		public static String GetRelativePath(String refPath, String path)
		{
			String rel = "."; //some people like a prefix '.'. I don't, but feel free to modify.
			refPath = Path.GetFullPath(refPath);
			path = Path.GetFullPath(path);
			// Paths on different roots have no relative form, so null is returned.
			if (Path.GetPathRoot(refPath) != Path.GetPathRoot(path))
			{
				return null; //obviously we can't get the relative path, as they live on different volumes/drives...
			}

			char[] splitter = new char[] { Path.DirectorySeparatorChar };
			String[] relParts = refPath.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
			String[] pathParts = path.Split(splitter, StringSplitOptions.RemoveEmptyEntries);

			int similarCt = 0;
			int max = Math.Min(relParts.Length, pathParts.Length);
			//walk into the arrays until the parts don't match.
			for (similarCt = 0; similarCt < max; similarCt++)
			{
				// Parts are compared case-sensitively, although Windows paths are not.
				if (relParts[similarCt] != pathParts[similarCt])
				{
					break;
				}
			}

			int ct = similarCt; //this is the count of similar directories, at the root
			// One ".." for every reference directory left after the common prefix; e.g. C:\a\b to
			// C:\a\c\f.txt gives .\..\c\f.txt (with this system's separator).
			for (int i = ct; i < relParts.Length; i++)
			{ //for each dir in the evaluating (rel) path
				rel += Path.DirectorySeparatorChar + ".."; //go back a level
			}
			for (int i = similarCt; i < pathParts.Length; i++)
			{ //for each dir in the path
				rel += Path.DirectorySeparatorChar + pathParts[i]; //drill into that dir
			}

			return rel;
		}
		#endregion Relative paths
		#region Temporary files
		static private void CopyStreams(Stream input, Stream output)
		{
			int data;
			while ((data = input.ReadByte()) != -1)
			{
				output.WriteByte((byte)data);
			}
			// Both streams are closed here, including the caller's input.
			input.Close();
			output.Close();
		}

		/// <summary>
		/// Copy a file to the temporary folder, using a fixed name
		/// </summary>
		/// <param name="input">Data to copy to a temporary place</param>
		/// <param name="name">Name of the temporary file to create</param>
		/// <returns>Fully qualified name of the new temporary file</returns>
		static public String CopyToTempFile(Stream input, String name)
		{
			// An existing file of the same name in the temp folder is overwritten.
			String outputFilename = Path.GetTempPath() + name;
			FileStream output = File.Open(outputFilename, FileMode.Create, FileAccess.Write);
			CopyStreams(input, output);
			return outputFilename;
		}
		/// <summary>
		/// Copy a file to the temporary folder, using a temporary name
		/// </summary>
		/// <param name="input">Data to copy to a temporary place</param>
		/// <returns>Fully qualified name of the new temporary file</returns>
		static public String CopyToTempFile(Stream input)
		{
			// GetTempFileName creates an empty file, so it is opened for writing rather than
			// created.
			String outputFilename = Path.GetTempFileName();
			FileStream output = File.OpenWrite(outputFilename);
			CopyStreams(input, output);
			return outputFilename;
		}
		#endregion Temporary files
		#region Locating files
		/// <summary>
		/// Callback delegate
		/// </summary>
		/// <param name="baseDir">origin of the search</param>
		/// <param name="currentDir">current folder explored</param>
		/// <param name="file">full path of the file</param>
		public delegate void FindFilesDelegate(string baseDir, string currentDir, string file);
		/// <summary>
		/// Explores all the files of directory "directory" (optionally sub-directories)
		/// and returns those that match a given extensions list
		/// It cannot fail!
		/// </summary>
		/// <param name="directory">The origin of the search</param>
		/// <param name="recursive">Should subfolders be searched</param>
		/// <param name="extensions">list of extensions to search</param>
		/// <param name="callback">Callback delegate</param>
		/// <param name="control">optional control to synchronize messages</param>
		public static void FindFiles(string directory, Boolean recursive, string[] extensions, FindFilesDelegate callback, Control control)
		{
			FindFiles(directory, null, recursive, extensions, callback, control);
		}

		/// <summary>
		/// Explores all the files of directory "directory" (optionally sub-directories)
		/// and returns those that match a given extensions list
		/// It cannot fail!
		/// </summary>
		/// <param name="baseDir">The origin of the search</param>
		/// <param name="currentDir">Current directory being explored</param>
		/// <param name="recursive">Should subfolders be searched</param>
		/// <param name="extensions">list of extensions to search</param>
		/// <param name="callback">Callback delegate</param>
		/// <param name="control">optional control to synchronize messages</param>
		public static void FindFiles(string baseDir, string currentDir, Boolean recursive, string[] extensions, FindFilesDelegate callback, Control control)
		{
			try
			{
				if (currentDir == null)
				{
					currentDir = baseDir;
				}
				string[] files = Directory.GetFiles(currentDir);
				foreach (string file in files)
				{
					foreach (string ext in extensions)
					{
						// The extension comparison includes the dot and is case-sensitive, e.g.
						// ".txt" does not match "a.TXT".
						if (Path.GetExtension(file) == ext)
						{
							if (control != null && control.InvokeRequired)
							{
								// When called off the UI thread, the callback is marshalled to the
								// control's thread and runs synchronously.
								control.Invoke(callback, baseDir, currentDir, file);
							}
							else
							{
								callback(baseDir, currentDir, file);
							}
						}
					}
				}
				if (recursive)
				{
					string[] dirs = Directory.GetDirectories(currentDir);
					foreach (string dir in dirs)
					{
						FindFiles(baseDir, dir, recursive, extensions, callback, control);
					}
				}
			}
			catch (DirectoryNotFoundException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}
		#endregion Locating files
		#region Deleting files
		/// <summary>
		/// Delete all the files matching a given pattern
		/// </summary>
		/// <param name="path">Starting point</param>
		/// <param name="regexp">String pattern</param>
		/// <param name="recursive">If true, delete files recursively</param>
		public static void DeleteFiles(string path, string regexp, Boolean recursive)
		{
			Regex myRegex = new Regex(regexp);
			DeleteFiles(path, myRegex, recursive);
		}

		/// <summary>
		/// Delete all the files matching a given pattern
		/// </summary>
		/// <param name="path">Starting point</param>
		/// <param name="myRegex">Regular expression object</param>
		/// <param name="recursive">If true, delete files recursively</param>
		public static void DeleteFiles(string path, Regex myRegex, Boolean recursive)
		{
			string[] files = Directory.GetFiles(path);
			foreach (string file in files)
			{
				// The pattern is matched against the full path, not only the file name.
				if (myRegex.IsMatch(file))
				{
					File.Delete(file);
				}
			}
			if (recursive)
			{
				string[] dirs = Directory.GetDirectories(path);
				foreach (string dir in dirs)
				{
					DeleteFiles(dir, myRegex, recursive);
				}
			}
		}
		#endregion Deleting files

		#region Firmware 05/08/08
		/// <summary>
		/// Maps the version built from the pattern's groups (joined with '.') to each matching file
		/// </summary>
		/// <param name="path"></param>
		/// <param name="pattern"></param>
		/// <returns></returns>
		public static Hashtable LocateFirmwareFiles(string path, string pattern)
		{
			Hashtable fw = new Hashtable();
			string[] files = Directory.GetFiles(path);
			foreach (string file in files)
			{
				// The pattern is matched against the full path of each file.
				Regex myRegex = new Regex(pattern);
				Match m = myRegex.Match(file);
				if (m.Captures.Count > 0)
				{
					StringBuilder id = new StringBuilder();
					Boolean first = true;
					Boolean firstKey = true;
					foreach (Group item in m.Groups)
					{
						// Group 0 is the whole match and is skipped; only the capture groups form
						// the key, e.g. groups 1, 2 and 3 give "1.2.3".
						if (first)
						{
							first = false;
						}
						else
						{
							if (!firstKey)
							{
								id.Append('.');
							}
							id.Append(item.Value);
							firstKey = false;
						}
					}
					// Files yielding the same key overwrite each other; the last one listed wins.
					fw[id.ToString()] = file;
				}
			}
			return fw;
		}
		#endregion Firmware

		#region Copy if not already there
		/// <summary>
		/// typical use "c:\blabla" "d:\myproject" "imageHW.png" will add image in myproject folder, if it was not already there
		/// </summary>
		/// <param name="srcDir"></param>
		/// <param name="dstDir"></param>
		/// <param name="filename"></param>
		public static void CopyIfNotExists(string srcDir, string dstDir, string filename)
		{
			String imageSrc = Path.Combine(srcDir, filename);
			String imageDst = Path.Combine(dstDir, filename);

			if(!Directory.Exists(dstDir))
			{
				Directory.CreateDirectory(dstDir);
			}

			// A missing source file is skipped silently, and an existing destination is never
			// overwritten.
			if(File.Exists(imageSrc))
			{
				if(!File.Exists(imageDst))
				{
					File.Copy(imageSrc, imageDst);
				}
			}
		}
		#endregion Copy if not already there
	}
}
