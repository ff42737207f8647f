using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// The language page: the program's background picture in an ad rotator (no ad pictures are
	/// shipped, so it shows the background alone). When the program was given a file or a device
	/// to open, it takes the current culture itself once the window exists, as a flag click would.
	/// </summary>
	public class LanguageUI : UserControl
	{
		private readonly Language language;
		private readonly AdRotator adRotator;
		private readonly bool disableAutoChoice;

		/// <summary>
		/// Runs before the language activity knows its welcome activity: nothing here reaches it.
		/// </summary>
		public LanguageUI(Language language, Image background, bool disableAutoChoice)
		{
			this.language = language;
			this.disableAutoChoice = disableAutoChoice;
			adRotator = new AdRotator(background, new List<Image>());
			adRotator.Dock = DockStyle.Fill;
			Controls.Add(adRotator);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!disableAutoChoice)
			{
				// Once the window exists: the choice loads the file, whose pages must be made on
				// this thread.
				BeginInvoke(new EventHandler(language.languageButton_Click), this, EventArgs.Empty);
			}
		}

		public void StartAds()
		{
			adRotator.StartTimer();
		}

		public void StopAds()
		{
			adRotator.StopTimer();
		}
	}
}
