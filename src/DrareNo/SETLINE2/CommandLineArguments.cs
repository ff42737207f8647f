namespace DrareNo.SETLINE2
{
	/// <summary>
	/// What the program was started with: whether it shows the workspace (BLOG-CUB doesn't), a
	/// workspace file to open and a two-letter culture.
	/// </summary>
	public class CommandLineArguments
	{
		public CommandLineArguments()
		{
			HasWorkspace = true;
		}

		public bool HasWorkspace { get; set; }

		public string Culture { get; set; }

		public string Workspace { get; set; }
	}
}
