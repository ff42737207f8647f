namespace SETLINE2
{
	/// <summary>
	///   The script views' pictures, kept with the workbench's other pictures.
	/// </summary>
	internal class Setline2Resources
	{
		internal static System.Drawing.Bitmap hazardous
		{
			get { return (System.Drawing.Bitmap)Properties.Resources.ResourceManager.GetObject("hazardous"); }
		}
	}
}
