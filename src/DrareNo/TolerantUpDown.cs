using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using TRANSLATIONS;

namespace DrareNo
{
	/// <summary>
	/// NumericUpDown with more tolerant range
	/// </summary>
	public class TolerantUpDown : NumericUpDown
	{
		#region Constructors
		public TolerantUpDown()
		{
			// Desired behaviour : users may type values out of the visible range
			// But only by typing
			// If the user pushes "up" or "down",
			// visible range comes back to normal

			strictMinimum = base.Minimum;
			// These are the range the user sees and the arrows enforce; base.Minimum/Maximum may
			// be widened beyond them to hold typed values.
			strictMaximum = base.Maximum;

			base.ValueChanged += TolerantUpDown_ValueChanged;
			base.Enter += TolerantUpDown_Enter;
			base.MouseClick += new MouseEventHandler(TolerantUpDown_MouseClick);
			base.Leave += TolerantUpDown_Leave;
			base.MouseWheel += new MouseEventHandler(TolerantUpDown_MouseWheel);
			base.Disposed += new EventHandler(TolerantUpDown_Disposed);
		}

		void TolerantUpDown_Disposed(object sender, EventArgs e)
		{
			base.ValueChanged -= new EventHandler(TolerantUpDown_ValueChanged);
			base.Enter -= new EventHandler(TolerantUpDown_Enter);
			base.MouseClick -= new MouseEventHandler(TolerantUpDown_MouseClick);
			base.Leave -= new EventHandler(TolerantUpDown_Leave);
		}

		/// <summary>
		/// This methods intercepts digits because we want to accept TWO separators "," and "."  (just like EnforcedTextBox)
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		protected override void OnTextBoxKeyPress(object source, KeyPressEventArgs e)
		{
			// Typing the invariant '.' is translated to the current UI culture separator, so both
			// '.' and ',' work in cultures that use ','.
			string bdp1 = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator.Trim();
			string bdp2 = CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator.Trim();

			// Translation only when both separators are single characters, since a KeyChar can
			// carry only one.
			if (bdp1.Length==1 && bdp2.Length==1) //could be a solid way to test if we really have 2 single-letter separators
			{
				if (e.KeyChar == bdp1[0])
				{
					e.KeyChar = bdp2[0];
				}
			}

			base.OnTextBoxKeyPress(source, e);
		}

		void TolerantUpDown_Leave(object sender, EventArgs e)
		{
			// Restores a displayed value when an invalid entry left the text empty.
			if (string.IsNullOrEmpty(Text)) //important. sometimes we get an empty string when the textbox content is invalid, and we shouldn't ever be left without any value.
			{
				Text = Value.ToString();
			}
		}

		private Boolean enteredWithMouse = false;

		void TolerantUpDown_MouseClick(object sender, MouseEventArgs e)
		{
			if (enteredWithMouse)
			{
				Select(0, Text.Length);
				enteredWithMouse = false;
			}
		}
		void TolerantUpDown_Enter(object sender, EventArgs e)
		{
			// When focus comes from a mouse press, selecting now would be undone by the click, so
			// selection is deferred to MouseClick.
			if (MouseButtons != MouseButtons.None)
			{
				enteredWithMouse = true;
			}
			else
			{
				enteredWithMouse = false;
				Select(0, Text.Length);
			}
		}
		#endregion Constructors
		#region Value
		/// <summary>
		/// Value of the TolerantUpDown control
		/// </summary>
		public new Decimal Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				UpdateValue(value);
			}
		}

		void TolerantUpDown_ValueChanged(object sender, EventArgs e)
		{
			// Every change, typed or programmatic, re-evaluates the relaxed bounds and validity.
			UpdateValue(Value);
		}
		#endregion Value
		#region Validating content
		/// <summary>
		/// Color when value is out of range
		/// </summary>
		public Color ErrorBackColor
		{
			get {	return Color.Red; }
		}
		private void UpdateValidity()
		{
			// Any widened bound means the value sits outside the strict range, so the control is
			// marked invalid and red.
			if(minimumHasBeenRelaxed || maximumHasBeenRelaxed)
			{
				Valid = false;
				BackColor = ErrorBackColor;
				return;
			}
			Valid = true;
			BackColor = Color.White;
		}
		private Boolean isValid = true;
		private Boolean minimumHasBeenRelaxed = false;
		private Boolean maximumHasBeenRelaxed = false;
		private Decimal strictMinimum = 0;
		private Decimal strictMaximum = 0;
		/// <summary>
		/// Validity property for the control
		/// </summary>
		public Boolean Valid
		{
			get
			{
				return isValid;
			}
			private set
			{
				// ValidityChanged fires only on an actual change of state.
				if(isValid!=value)
				{
					isValid = value;
					OnValidityChanged();
				}
			}
		}

		/// <summary>
		/// Validity updated
		/// </summary>
		public event EventHandler ValidityChanged;
		private void OnValidityChanged()
		{
			if(ValidityChanged!=null)
			{
				ValidityChanged(this, EventArgs.Empty);
			}
		}
		#endregion Validating content
		#region Tooltip
		private ToolTip tooltipManager = null;
		/// <summary>
		/// Applications may associate a ToolTip to this control
		/// </summary>
		public ToolTip ToolTipManager
		{
			get
			{
				return tooltipManager;
			}
			set
			{
				tooltipManager = value;
				UpdateToolTip();
			}
		}
		private void UpdateToolTip()
		{
			if(tooltipManager!=null)
			{
				if(!DesignMode)
				{
					// The tooltip shows the strict range, e.g. "[ 0 ; 100 ]", not the widened one.
					String txt = String.Format("[ {0} ; {1} ]", strictMinimum, strictMaximum);
					tooltipManager.SetToolTip(this, txt);
				}
			}
		}
		#endregion Tooltip
		#region Up and Down
		/// <summary>
		/// 17 nov 2008 : the click on "up" arrow cancels any relaxation
		/// </summary>
		public override void UpButton()
		{
			// The value is snapped to the strict minimum before stepping, so up from a too-low
			// value starts from the minimum.
			if (minimumHasBeenRelaxed)
			{
				base.Value = strictMinimum;
				base.Minimum = strictMinimum;
				minimumHasBeenRelaxed = false;
			}

			base.UpButton();
		}

		/// <summary>
		/// 17 nov 2008 : the click on "down" arrow cancels any relaxation
		/// </summary>
		public override void DownButton()
		{
			if (maximumHasBeenRelaxed)
			{
				// Likewise down from a too-high value starts at the strict maximum.
				base.Value = strictMaximum;
				base.Maximum = strictMaximum;
				maximumHasBeenRelaxed = false;
			}
			base.DownButton();
		}

		/// <summary>
		/// 17 nov 2008 : the wheel should do UP and DOWN actions of this controler, not any scrolling
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void TolerantUpDown_MouseWheel(object sender, MouseEventArgs e)
		{
			HandledMouseEventArgs ev = (HandledMouseEventArgs)e;
			// Marking the wheel event handled stops NumericUpDown from changing the value on wheel
			// scroll.
			ev.Handled = true;
		}
		#endregion Up and Down
		#region Update value
		/// <summary>
		/// Protected version, interacted with numeric upDown
		/// </summary>
		/// <param name="value"></param>
		protected void UpdateValue(decimal value)
		{
			// Core update is here
			base.Minimum = Toolkit.Min(value, strictMinimum, strictMaximum);
			// The base bounds are widened to include the value before setting it, since
			// NumericUpDown throws when Value is outside Minimum..Maximum; e.g. strict 0..100 with
			// 150 gives a base range 0..150 with the maximum marked relaxed.
			minimumHasBeenRelaxed = base.Minimum != strictMinimum;

			base.Maximum = Toolkit.Max(value, strictMinimum, strictMaximum);
			maximumHasBeenRelaxed = base.Maximum != strictMaximum;

			// The base Value setter raises ValueChanged, which calls UpdateValue again with the
			// same value; the bounds are then unchanged, so this does not recurse further.
			base.Value = value;
			UpdateValidity();
		}
		#endregion Update value
		#region Bounds
		/// <summary>
		/// Maximum value for this TolerantUpDown
		/// </summary>
		public new Decimal Maximum
		{
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification="Because it does not compile like that")]
			get
			{
				return strictMaximum;
			}
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Because it does not compile like that")]
			set
			{
				if(strictMaximum!=value)
				{
					strictMaximum = value;
					// Keeps the base maximum no lower than the current strict values; relaxation
					// is recomputed against the new strict maximum.
					base.Maximum = Toolkit.Max(value, strictMinimum, strictMaximum);
					maximumHasBeenRelaxed = base.Maximum!=strictMaximum;
					UpdateValidity();
					UpdateToolTip();
				}
			}
		}

		/// <summary>
		/// Minimum value for this TolerantUpDown
		/// </summary>
		public new Decimal Minimum
		{
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Because it does not compile like that")]
			get
			{
				return strictMinimum;
			}
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Because it does not compile like that")]
			set
			{
				if(strictMinimum!=value)
				{
					strictMinimum = value;
					base.Minimum = Toolkit.Min(value, strictMinimum, strictMaximum);
					minimumHasBeenRelaxed  = base.Minimum!=strictMinimum;
					
					UpdateValidity();
					UpdateToolTip();
				}
			}
		}
		#endregion Bounds

		#region component
		void InitializeComponent()
		{
			((ISupportInitialize)(this)).BeginInit();
			SuspendLayout();
			((ISupportInitialize)(this)).EndInit();
			ResumeLayout(false);
		}
		#endregion component

		#region Decimals
		/// <summary>
		/// new: resolution of the Numeric increase is always linked to the number of decimals
		/// </summary>
		public new int DecimalPlaces
		{
			get
			{
				return base.DecimalPlaces;
			}
			set
			{
				base.DecimalPlaces = value;
				// The step equals one unit of the last decimal place, e.g. 2 places give 0.01.
				Increment = (Decimal)Math.Pow(10, -value);
			}
		}
		#endregion Decimals
		#region Increase

		/// <summary>
		/// new: accelerations are updated when Increment is changed.
		/// </summary>
		public new decimal Increment
		{
			get
			{
				return base.Increment;
			}
			set
			{
				base.Increment = value;
				UpdateAccelerations();
			}
		}

		private void UpdateAccelerations()
		{
			base.Accelerations.Clear();

			// Accelerations scale with the largest absolute bound; a zero range leaves none.
			decimal range = Math.Max(Math.Abs(Minimum), Math.Abs(Maximum));
			if (range <= 0)
			{
				return;
			}

			double baseAcceleration = Math.Ceiling(Math.Log10((double)Increment));
			double maxAcceleration = Math.Floor(Math.Log10((double)range));

			// Each power of ten between the increment and the range becomes a step after the
			// button is held for 2 seconds; e.g. increment 0.01 and range 10000 add steps 0.1, 1,
			// 10 and 100.
			for (int i = (int)baseAcceleration + 1; i < (int)maxAcceleration; i++)
			{
				decimal acceleratedInc = 1 * (decimal)Math.Pow(10, i);
				NumericUpDownAcceleration acceleration = new NumericUpDownAcceleration(2, acceleratedInc);
				base.Accelerations.Add(acceleration);
			}
		}
		#endregion Increase
	}
}
