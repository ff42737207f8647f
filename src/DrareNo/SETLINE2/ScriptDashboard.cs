/*
 * Keeps track of script editors and the text shown by tagged controls. ScriptDashboard is an
 * activity that watches a TabControl and tells its UI whenever a tab hosting a ScriptEditor is
 * added or removed. It also sends focus either to the first ScriptView that asked for it or to its
 * own UI. TextControl is a facade control that paints its text inside a rounded rectangle and
 * writes that text to XML and reads it back, with an optional set of values per language.
 * ActivityTab is a TabPage that hosts an activity's UI and uses the activity's title as the tab's
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Activity associated to dashboard for scripts, runtime control
	/// </summary>
	public class ScriptDashboard : Activity
	{
		public const string ACTIVITY_NAME = "script_dashboard";
		private readonly ScriptDashboardUI dashboardUI;

		private readonly TabControl monitoredTabControl;
		private readonly ControlEventHandler controlAddedCEH, controlRemovedCEH;

		public ScriptDashboard(TabControl tabControl)
		{
			// The UI is created before the existing pages are scanned, because TabPageAdded
			// forwards to it. Pages already present are reported by this loop, while pages added
			// later are reported through the ControlAdded handler subscribed afterwards.
			dashboardUI = new ScriptDashboardUI(this);
			foreach (TabPage tp in tabControl.TabPages)
			{
				TabPageAdded(tp);
			}
			monitoredTabControl = tabControl;
			controlAddedCEH = new ControlEventHandler(tabControl_ControlAdded);
			monitoredTabControl.ControlAdded += controlAddedCEH;
			controlRemovedCEH = new ControlEventHandler(tabControl_ControlRemoved);
			monitoredTabControl.ControlRemoved += controlRemovedCEH;
			selectedIndexChangedCEH = new EventHandler(tabControl_SelectedIndexChanged);
			monitoredTabControl.SelectedIndexChanged += selectedIndexChangedCEH;
		}

		/// <summary>
		/// Only the removal of an ActivityTab whose activity is a ScriptEditor is forwarded; any
		/// other removed control is ignored.
		/// </summary>
		private void tabControl_ControlRemoved(object sender, ControlEventArgs e)
		{
			if (e.Control is ActivityTab)
			{
				ActivityTab at = (ActivityTab) e.Control;
				if (at.Activity is ScriptEditor)
				{
					ScriptEditor se = (ScriptEditor) at.Activity;
					dashboardUI.ScriptEditorRemoved(se);
				}
			}
		}

		private void TabPageAdded(TabPage tp)
		{
			if (tp is ActivityTab)
			{
				ActivityTab at = (ActivityTab) tp;
				if (at.Activity is ScriptEditor)
				{
					ScriptEditor se = (ScriptEditor) at.Activity;
					dashboardUI.ScriptEditorAdded(se);
				}
			}
		}

		/// <summary>
		/// ControlAdded fires for any child control, so only TabPages are passed on, and
		/// TabPageAdded filters them further.
		/// </summary>
		private void tabControl_ControlAdded(object sender, ControlEventArgs e)
		{
			if (e.Control is TabPage)
			{
				TabPageAdded((TabPage) e.Control);
			}
		}

		/// <summary>
		/// Holds the ScriptViews that asked for focus, in the order they asked; the first one
		/// receives focus, and when the list is empty the dashboard UI does.
		/// </summary>
		private readonly List<ScriptView> focusList = new List<ScriptView>();
		private readonly EventHandler selectedIndexChangedCEH;

		/// <summary>
		/// When the selected tab is the one hosting this dashboard, focus goes through RequestFocus
		/// rather than staying on the tab.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{

			if (sender == monitoredTabControl)
			{
				TabPage tp = monitoredTabControl.SelectedTab;
				if (tp is ActivityTab)
				{
					ActivityTab at = (ActivityTab) tp;
					if (at.Activity == this)
					{
						RequestFocus();
					}
				}
			}
		}

		protected override void WriteXML(string dstFile, StreamWriter output)
		{
			// ScriptDashboard has no content
		}

		protected override void ReadXML(string srcFile, XmlReader input)
		{
			// ScriptDashboard has no content
		}

		public override Control ActivityUI
		{
			get { return dashboardUI; }
		}

		public override string BaseTitle
		{
			get { return "Script Dashboard"; }
		}

		protected override string XmlTagName
		{
			get { return ACTIVITY_NAME; }
		}

		public override string ActivityContext
		{
			get { return ACTIVITY_NAME; }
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

		/// <summary>
		/// The delegate instances stored by the constructor are the ones removed here, which
		/// detaches all three handlers from the TabControl.
		/// </summary>
		public override void Dispose()
		{
			monitoredTabControl.ControlAdded -= controlAddedCEH;
			monitoredTabControl.ControlRemoved -= controlRemovedCEH;
			monitoredTabControl.SelectedIndexChanged -= selectedIndexChangedCEH;
		}

		/// <summary>
		/// Nothing is held on behalf of other objects, so removal is always accepted.
		/// </summary>
		public override bool RemoveFromActivity(object[] objects, bool vetoable)
		{
			return true;
		}

		public override bool TiedToAnObject
		{
			get { return false; }
		}

		/// <summary>
		/// For example, after Focus(a) and then Focus(b), a gets focus; after Unfocus(a), b gets
		/// it; after Unfocus(b), the dashboard UI gets it.
		/// </summary>
		internal void RequestFocus()
		{
			if (focusList.Count == 0)
			{
				dashboardUI.RequestFocus();
			} else
			{
				focusList[0].RequestFocus();
			}
		}

		/// <summary>
		/// A view that is already listed keeps its original position, so asking twice does not move
		/// it to the front.
		/// </summary>
		internal void Focus(ScriptView sv)
		{
			if (!focusList.Contains(sv))
			{
				focusList.Add(sv);
			}
			RequestFocus();
		}

		/// <summary>
		/// Focus is requested again even if the view was not in the list.
		/// </summary>
		internal void Unfocus(ScriptView sv)
		{
			if (focusList.Contains(sv))
			{
				focusList.Remove(sv);
			}
			RequestFocus();
		}
	}

	public class TextControl : FacadeControl
	{
		protected Pen borderPen;
		protected Brush backgroundBrush, foregroundBrush;
		private readonly Hashtable translations = new Hashtable();
		protected bool translationsEnabled = false;

		/// <summary> 
		/// Nettoyage des ressources utilis?es.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code g?n?r? par le Concepteur de composants
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// M?thode requise pour la prise en charge du concepteur - ne modifiez pas 
		/// le contenu de cette m?thode avec l'?diteur de code.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		#region Pour brancher dans le systeme comme les autres composants facades (mais tjrs pas implemente)
		internal TextControl() : base()
		{
			Init();
		}

		internal TextControl(int pw, int ph) : base(pw, ph)
		{
			Init();
		}
		#endregion

		/// <summary>
		/// The initial size is five MINIMUM_SIZE units wide and one high.
		/// </summary>
		public TextControl(InteractiveProperty ip) : base(ip, 5 * MINIMUM_SIZE, MINIMUM_SIZE)
		{
			Init();
		}

		private void Init()
		{
			InitializeComponent();
			borderPen = new Pen(Color.Black);
			foregroundBrush = new SolidBrush(Color.Black);
			backgroundBrush = new SolidBrush(Color.White);
		}

		/// <summary>
		/// The font size comes from FontToolkit.AppropriateFont, with bounds of 5f and 100f and the
		/// control size as input. The measured text size it returns centres the text: a width of
		/// 100 and a text width of 60 give x = 20.
		/// </summary>
		protected virtual void OnPaint_DrawText(Graphics g, int width, int height)
		{
			int w = width - 1;
			int h = height - 1;
			string text = Text;
			SizeF textSizeF;
			using (Font f = FontToolkit.AppropriateFont(g, 5f, 100f, new Size(width, height), text, Font, out textSizeF))
			{
				PointF lowerPointXF = new PointF((width - textSizeF.Width) / 2, (height - textSizeF.Height) / 2);
				g.DrawString(text, f, foregroundBrush, lowerPointXF);
			}
		}

		/// <summary>
		/// The background brush is rebuilt on every paint: a diagonal white to light blue gradient
		/// when the control is editable, and plain white when it is read only.
		/// </summary>
		protected virtual void Draw_Style0(Graphics g, int width, int height)
		{
			int w = width - 1;
			int h = height - 1;

			if (!IsReadOnly)
			{
				backgroundBrush = new LinearGradientBrush(
					new Point(0, 0),
					new Point(w, h),
					Color.White, Color.FromArgb(173, 207, 228)
					);
			}
			else
			{
				backgroundBrush = new SolidBrush(Color.White);
			}

			// The corner radius is a third of the smaller side, using integer division: with w =
			// 149 and h = 29, the radius is 9.
			Fenvotro.Drawing.Drawing2D.RoundedRectangle rr = new Fenvotro.Drawing.Drawing2D.RoundedRectangle(
				0, 0, w, h, Fenvotro.Drawing.Drawing2D.RoundedCorner.All, Math.Min(w, h) / 3);
			GraphicsPath gPath = rr.ToGraphicsPath();

			g.FillPath(backgroundBrush, gPath);
			g.DrawPath(borderPen, gPath);

			OnPaint_DrawText(g, width, height);
		}

		protected override Orientations OrientationForVerticalPainting
		{
			get { return Orientations.FIXED_90; }
		}

		/// <summary>
		/// Style 0 and any index at or beyond StylesCount both paint as style 0.
		/// </summary>
		protected override void Draw(Graphics g, int width, int height)
		{
			if (Style == 0 || Style >= StylesCount)
			{
				Draw_Style0(g, width, height);
			}
		}

		public override string GetStyleName(int index)
		{
			switch (index)
			{
				case 0:
					return "Tag";
				default:
					return base.GetStyleName(index);
			}
		}

		/// <summary>
		/// Text read from XML is kept here until FinalizeXML applies it.
		/// </summary>
		private string _jit_control_value_ = null;

		protected override void PropertyValueUpdated(object sender, EventArgs args)
		{
			base.PropertyValueUpdated(sender, args);
			Invalidate();
		}

		/// <summary>
		/// The text is saved only when the control is not bound to a device property.
		/// </summary>
		protected override void XMLTags(string dstFile, StreamWriter output, bool stripDeviceInfo)
		{
			base.XMLTags(dstFile, output, stripDeviceInfo);
			if (interactiveProperty == null || interactiveProperty.Device == null)
			{
				WriteText(output);
			}
		}

		/// <summary>
		/// Without translations, one escaped value element is written. With translations, the
		/// current text is first stored under the current UI language's two-letter code, then one
		/// element is written for each stored language.
		/// </summary>
		protected virtual void WriteText(StreamWriter output)
		{
			string s;
			if (!translationsEnabled)
			{
				s = (string.Format("<value>{0}</value>", SecurityElement.Escape(Text)));
				output.WriteLine(s);
			} else
			{
				translations[Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName] = Text;
				foreach (string key in translations.Keys)
				{
					string txt = (string) translations[key];
					if (key == Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)
						txt = Text;
					s = (string.Format("<value lang=\"{1}\">{0}</value>", SecurityElement.Escape(txt), key));
					output.WriteLine(s);
				}
			}
		}

		/// <summary>
		/// Without translations, each value element overwrites the previous one, so the last
		/// element wins. With translations, a missing or empty lang attribute is stored under
		/// MainWindow.DefaultCulture's language, and an unrecognised lang name makes the
		/// CultureInfo constructor throw.
		/// </summary>
		protected override void XMLTag(string srcFile, XmlReader input)
		{
			if (input.Name == "value")
			{
				if (!translationsEnabled)
				{
					_jit_control_value_ = input.ReadString();
				}
				else
				{
					string lang = input.GetAttribute("lang");
					string value = input.ReadString();
					CultureInfo myCultureInfo;
					if (string.IsNullOrEmpty(lang))
						myCultureInfo = MainWindow.DefaultCulture;
					else
						myCultureInfo = new CultureInfo(lang);
					translations[myCultureInfo.TwoLetterISOLanguageName] = value;
				}
			}
			else
			{
				base.XMLTag(srcFile, input);
			}
		}

		/// <summary>
		/// The text is picked from the current UI language first, then from the default culture,
		/// then from whichever entry the Hashtable enumerates first. It is applied to Text only
		/// when no device is bound.
		/// </summary>
		public override void FinalizeXML()
		{
			base.FinalizeXML();
			if (translationsEnabled)
			{
				if (translations[Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName] != null)
				{
					_jit_control_value_ = (string)translations[Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName];
				}
				else if (translations[MainWindow.DefaultCulture.TwoLetterISOLanguageName] != null)
				{
					_jit_control_value_ = (string)translations[MainWindow.DefaultCulture.TwoLetterISOLanguageName];
				}
				else if (translations.Count > 0)
				{
					//first available translation
					foreach (string s in translations.Values)
					{
						_jit_control_value_ = s;
						break;
					}
				}
			}
			if (interactiveProperty == null || interactiveProperty.Device == null)
				Text = _jit_control_value_;
		}
	}

	public class ActivityTab : TabPage
	{
		private readonly Activity activity;

		/// <summary>
		/// The activity's UI becomes the page's only content and is docked to fill it.
		/// </summary>
		public ActivityTab(Activity a)
		{
			activity = a;
			Controls.Add(a.ActivityUI);
			a.ActivityUI.Dock = DockStyle.Fill;
		}

		public Activity Activity
		{
			get { return activity; }
		}

		/// <summary>
		/// The tab text is kept in the activity's InstanceTitle. The base Text is used when
		/// activity is null, which can happen during base construction before the field is
		/// assigned.
		/// </summary>
		public override string Text
		{
			get
			{
				if (activity != null)
				{
					return activity.InstanceTitle;
				}
				return base.Text;
			}
			set
			{
				if (activity != null)
				{
					activity.InstanceTitle = value;
				}
				base.Text = value;
			}
		}
	}
}
