using System;
using System.Drawing;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Fits texts to boxes.
	/// </summary>
	public static class FontToolkit
	{
		/// <summary>
		/// A new font like the one given, sized (between minSize and maxSize points) so that the
		/// text fills the box without passing it; extent is the text's size in that font. The
		/// caller disposes the font.
		/// </summary>
		public static Font AppropriateFont(Graphics g, float minSize, float maxSize, Size box, string text, Font font, out SizeF extent)
		{
			text = string.IsNullOrEmpty(text) ? " " : text;
			extent = g.MeasureString(text, font);
			float size = font.Size * Math.Min(box.Width / extent.Width, box.Height / extent.Height);
			Font fitted = new Font(font.FontFamily, Math.Max(minSize, Math.Min(maxSize, size)), font.Style);
			extent = g.MeasureString(text, fitted);
			return fitted;
		}
	}
}
