/*
 * Activity that lets the user pick the program language from three radio buttons (French, English,
 * Spanish) placed at the front of the welcome activity's ribbon. The first click on a button
 * applies that button's culture, reloads translations and starts the welcome activity. The next
 * click reopens the chooser with all buttons showing. It listens to the welcome activity: when
 * configuration starts it hides the buttons, and on return to the main menu it shows only the
 * button of the current UI culture. Nothing is saved to or read from XML.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Xml;

using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using TRANSLATIONS;
using IXLOGbase;

using Infralution.Localization;


namespace DrareNo.IXLOG
{
	/// <summary>
	/// Summary description for LanguageActivity.
	/// </summary>
	public class Language : Activity
	{
		public const string ACTIVITY_NAME = "language";

		/// <summary>
		/// Switches between the two click behaviours; languageButton_Click flips it on every click.
		/// </summary>
		private bool b_languageChosen = false;
		private readonly LanguageUI ui;
		private readonly Welcome welcomeActivity;

		
		#region Début de code généré
		
		private ToolTip ribbonToolTip;
		private DrareNo.IXLOG.BlackRadioButton francaisB;
		private DrareNo.IXLOG.BlackRadioButton englishB;
		private DrareNo.IXLOG.BlackRadioButton espanolB;
		#endregion Début de code généré

		/// <summary>
		/// welcomeActivity must be assigned before the next two calls, which use its Ribbon and
		/// events.
		/// </summary>
		public Language(Welcome w, Image i, bool disableAutoChoice)
		{
			ui = new LanguageUI(this, i, disableAutoChoice);
			welcomeActivity = w;
			
			CreateMainRibbonButtons();
			RegisterEvents();
		}
		
		private void RegisterEvents()
		{
			welcomeActivity.ConfigurationStarted += new EventHandler(welcomeActivity_ConfigurationStarted);
			welcomeActivity.ReturnedToMainMenu += new EventHandler(welcomeActivity_ReturnedToMainMenu);
		}

		private void welcomeActivity_ReturnedToMainMenu(object sender, EventArgs e)
		{
			ShowOneButton();
		}

		private void welcomeActivity_ConfigurationStarted(object sender, EventArgs e)
		{
			AllButtonsVisible(false);
		}

		/// <summary>
		/// Removal with new delegates works because delegate equality compares target and method.
		/// </summary>
		private void UnregisterEvents()
		{
			welcomeActivity.ConfigurationStarted -= new EventHandler(welcomeActivity_ConfigurationStarted);
			welcomeActivity.ReturnedToMainMenu -= new EventHandler(welcomeActivity_ReturnedToMainMenu);
		}

		private void CreateMainRibbonButtons()
		{
			//IXL-172 : Correction tooltips apparaissant trop lent 
			ribbonToolTip = new ToolTip();
			// A zero delay makes the tooltips appear at once.
			ribbonToolTip.AutomaticDelay = 0;
			
			francaisB = new BlackRadioButton();
			francaisB.Name = "french_language_button";
			francaisB.Image = IxlogResources.fr;
			francaisB.Tag = MainWindow.FrenchCulture;
			francaisB.Click += new EventHandler(languageButton_Click);
			
			englishB = new BlackRadioButton();
			englishB.Name = "english_language_button";
			englishB.Image = IxlogResources.en;
			englishB.Tag = MainWindow.EnglishCulture;
			englishB.Click += new EventHandler(languageButton_Click);
			
			espanolB = new BlackRadioButton();
			espanolB.Name = "spanish_language_button";
			espanolB.Image = IxlogResources.es;
			espanolB.Tag = MainWindow.SpanishCulture;
			espanolB.Click += new EventHandler(languageButton_Click);
			
			// Indexes 0 to 2 put the buttons first in the ribbon, in French, English, Spanish
			// order.
			welcomeActivity.Ribbon.Insert(0,francaisB);
			welcomeActivity.Ribbon.Insert(1,englishB);
			welcomeActivity.Ribbon.Insert(2,espanolB);
			
			SetToolTips();
		}
		
		private void SetToolTips()
		{
			string toolTip = Trad.GetString("IXL_LANG_BUTTON");
			ribbonToolTip.SetToolTip(francaisB, toolTip);
			ribbonToolTip.SetToolTip(englishB, toolTip);
			ribbonToolTip.SetToolTip(espanolB, toolTip);
		}

		internal void languageButton_Click(object sender, EventArgs e)
		{
			// Falls back to the current culture when sender is not a RadioButton; a Tag that is
			// not a CultureInfo yields null.
			CultureInfo culture = System.Windows.Forms.Application.CurrentCulture;
			RadioButton b = sender as RadioButton;
			
			if (b != null)
			{
				culture = b.Tag as CultureInfo;
			}
			
			if (!b_languageChosen)
			{
				CultureManager.ApplicationUICulture = culture;
				System.Windows.Forms.Application.CurrentCulture = culture;
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = culture;

				// Runs only after every culture setting above has changed, so the reload happens
				// under the chosen culture.
				Trad.Load();

				welcomeActivity.Start();
				b_languageChosen = true;
				// Tooltip text is fetched again here so it follows the newly loaded translations.
				SetToolTips();
			}
			else
			{
				// On a second click the chooser comes back to the front with all buttons, and the
				// flag is reset so the next click applies a language again.
				welcomeActivity.HideFixedButtons();
				MainWindow.BringActivityToFront(this);
				AllButtonsVisible(true);
				b_languageChosen = false;
			}
		}

		public MainWindow MainWindow
		{
			get
			{
				return this.welcomeActivity.MainWindow;
			}
		} 

		/// <summary>
		/// Ads run only while the full set of buttons is shown.
		/// </summary>
		internal void AllButtonsVisible(bool visible)
		{
			if (visible)
			{
				ui.StartAds();
			}
			else
			{
				ui.StopAds();
			}

			this.francaisB.Visible = visible;
			this.englishB.Visible = visible;
			this.espanolB.Visible = visible;
		}

		internal void ShowOneButton()
		{
			this.AllButtonsVisible(false);
			// For example, "es-MX" gives "es" and shows the Spanish button, while "de-DE" gives
			// "de" and falls back to English.
			switch (Infralution.Localization.CultureManager.ApplicationUICulture.TwoLetterISOLanguageName)
			{
				case "es":
					
					this.espanolB.Visible = true;
					break;
				case "fr":
					
					this.francaisB.Visible = true;
					break;
				default:
					
					this.englishB.Visible = true;
					break;
			}
		}

		
		#region Gestion des profils par défaut, dir de travail....
		protected override void WriteXML(string dstFile, StreamWriter output)
		{
		}
		
		protected override void ReadXML(string srcFile, XmlReader input)
		{
		}
		#endregion
		
		public override Control ActivityUI
		{
			get{return this.ui;}
		}
		
		public override string BaseTitle
		{
			get{return "Language";}
		}
		
		protected override string XmlTagName
		{
			get{ return ACTIVITY_NAME;}
		}

		public override string ActivityContext
		{
			get{return null;}
		}
		
		public override bool IsActivitySafeToClose
		{
			get
			{
				return true;
			}
		}
		
		public override bool IsActivitySafeToSwitch
		{
			get
			{
				return true;
			}
		}
		
		public override bool MultipleInstancesAllowed
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Unsubscribing stops the welcome activity from calling into this instance after disposal.
		/// </summary>
		public override void Dispose()
		{
			Console.Out.WriteLine("Dispose of " + this.InstanceTitle);
			UnregisterEvents();

			ui.Dispose();
		}
		
		public override bool RemoveFromActivity(object[] objects, bool vetoable)
		{
			return true;
		}
		
		public override bool TiedToAnObject
		{
			get{return false;}
		}
	}
}
