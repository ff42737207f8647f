using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// A character LCD: rows of one byte per character cell, lit green when the backlight is on.
	/// ScreenSize, Backlight and SetData may be called from any thread; the control repaints on its
	/// own when what it shows changes.
	/// </summary>
	public class LcdDisplay : Control
	{
		private readonly object _lock_ = new object();
		private readonly List<byte[]> rows = new List<byte[]>();
		private int columns = 16;
		private int cellHeight = 24;
		private decimal cellRatio = 0.5m;
		private bool backlight = false;

		public LcdDisplay()
		{
			DoubleBuffered = true;
		}

		/// <summary>
		/// columns characters a row, cells cellHeight pixels high and cellRatio times as wide.
		/// </summary>
		public void ScreenSize(int columns, int cellHeight, decimal cellRatio)
		{
			lock (_lock_)
			{
				this.columns = columns;
				this.cellHeight = cellHeight;
				this.cellRatio = cellRatio;
			}
			Repaint();
		}

		public bool Backlight
		{
			get { return backlight; }
			set
			{
				if (value == backlight)
					return;
				backlight = value;
				Repaint();
			}
		}

		/// <summary>
		/// Row row shows the length bytes of data from offset, one character each.
		/// </summary>
		public void SetData(int row, byte[] data, int offset, int length)
		{
			byte[] text = new byte[length];
			Array.Copy(data, offset, text, 0, length);
			lock (_lock_)
			{
				while (rows.Count <= row)
					rows.Add(new byte[0]);
				if (((IStructuralEquatable) rows[row]).Equals(text, EqualityComparer<byte>.Default))
					return;
				rows[row] = text;
			}
			Repaint();
		}

		/// <summary>
		/// The characters of a row as drawn, a blank for each control code.
		/// </summary>
		internal string RowText(int row)
		{
			lock (_lock_)
			{
				char[] text = new char[columns];
				for (int i = 0; i < columns; i++)
					text[i] = (row < rows.Count && i < rows[row].Length && rows[row][i] >= 0x20 && rows[row][i] != 0x7F)
						? (char) rows[row][i] : ' ';
				return new string(text);
			}
		}

		private void Repaint()
		{
			if (IsHandleCreated)
				BeginInvoke((MethodInvoker) delegate
				{
					lock (_lock_)
						Size = new Size((int) (columns * cellHeight * cellRatio), Math.Max(1, rows.Count) * cellHeight);
					Invalidate();
				});
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			float cellWidth = (float) (cellHeight * cellRatio);
			e.Graphics.Clear(backlight ? Color.YellowGreen : Color.DarkOliveGreen);
			using (Font font = new Font(FontFamily.GenericMonospace, cellHeight * 0.7f, GraphicsUnit.Pixel))
			{
				int count;
				lock (_lock_)
					count = rows.Count;
				for (int row = 0; row < count; row++)
				{
					string text = RowText(row);
					for (int i = 0; i < text.Length; i++)
						e.Graphics.DrawString(text[i].ToString(), font, Brushes.Black, i * cellWidth, row * cellHeight);
				}
			}
			base.OnPaint(e);
		}
	}
}
