/*
 * Holds a report entry with an optional parent, a changeable title and a background color; each
 * shorter constructor chains to the three-argument one with null for whatever it omits.
 */
using System.Drawing;

namespace DrareNo.SETLINE2
{
	public class ReportValue
	{
		private ReportValue parent;
		private string nickname;
		private string title;

		protected ReportValue() : this(null, null, null)
		{
		}

		public ReportValue(ReportValue parent) : this(parent, null, null)
		{
		}

		public ReportValue(ReportValue parent, string nickname) : this(parent, nickname, null)
		{
		}

		public ReportValue(string nickname) : this(null, nickname, null)
		{
		}

		public ReportValue(string nickname, string title) : this(null, nickname, title)
		{
		}

		/// <summary>
		/// Parent and nickname can only be set here, while title stays settable afterwards.
		/// </summary>
		public ReportValue(ReportValue parent, string nickname, string title)
		{
			this.parent = parent;
			this.nickname = nickname;
			this.title = title;
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public string Nickname
		{
			get { return nickname; }
		}

		public ReportValue Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// Starts as Color.Empty until a color is assigned.
		/// </summary>
		private Color backColor = Color.Empty;
		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}
	}
}
