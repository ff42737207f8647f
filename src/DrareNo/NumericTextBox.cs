/*
 * Displays a decimal value as text, scaled with an SI-style prefix placed in front of a unit, and
 * reads typed numbers back into that value. The Value, BaseUnit and prefix-table setters rewrite
 * the text through UpdateDisplayedText, which detaches the TextChanged handler while it writes.
 * When the user edits the text, the handler parses it and stores the result in base units,
 * colouring the box green or salmon. Both paths share baseValue.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DrareNo
{
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// Entry i stands for the factor 10^(i+1): "da" at index 0 is 10^1 and "k" at index 2 is
        /// 10^3. Null entries are powers with no prefix and are skipped during scaling.
        /// </summary>
        public static readonly string[] FullUpperScalePrefixes = {      "da",
                                                                        "h",
                                                                        "k",
                                                                        null,
                                                                        null,
                                                                        "M",
                                                                        null,
                                                                        null,
                                                                        "G",
                                                                        null,
                                                                        null,
                                                                        "T",
                                                                        null,
                                                                        null,
                                                                        "P",
                                                                        null,
                                                                        null,
                                                                        "E",
                                                                        null,
                                                                        null,
                                                                        "Z",
                                                                        null,
                                                                        null,
                                                                        "Y"};
        /// <summary>
        /// Entry i stands for 10^-(i+1): "d" at index 0 is 10^-1 and "m" at index 2 is 10^-3.
        /// </summary>
        public static readonly string[] FullLowerScalePrefixes = {      "d",
                                                                        "c",
                                                                        "m",
                                                                        null,
                                                                        null,
                                                                        "µ",
                                                                        null,
                                                                        null,
                                                                        "n",
                                                                        null,
                                                                        null,
                                                                        "p",
                                                                        null,
                                                                        null,
                                                                        "f",
                                                                        null,
                                                                        null,
                                                                        "a",
                                                                        null,
                                                                        null,
                                                                        "z",
                                                                        null,
                                                                        null,
                                                                        "y"};
        /// <summary>
        /// The leading nulls keep "k" at index 2, so it still means 10^3. The table ends at G, so a
        /// value of 5e10 shows as "50.000  GV".
        /// </summary>
        public static readonly string[] CommonUpperScalePrefixes = {    null,
                                                                        null,
                                                                        "k",
                                                                        null,
                                                                        null,
                                                                        "M",
                                                                        null,
                                                                        null,
                                                                        "G"};
        /// <summary>
        /// Only m and µ are present, so values below 10^-6 stay below 1: 0.0000005 V shows as
        /// "0.500  µV".
        /// </summary>
        public static readonly string[] CommonLowerScalePrefixes = {    null,
                                                                        null,
                                                                        "m",
                                                                        null,
                                                                        null,
                                                                        "µ"};
        /// <summary>
        /// Setting either table to null turns off scaling in that direction, because
        /// UpdateDisplayedText checks each table for null.
        /// </summary>
        private string[] lowerScalePrefixes = CommonLowerScalePrefixes;
        private string[] upperScalePrefixes = CommonUpperScalePrefixes;
        /// <summary>
        /// A null or empty unit turns off prefixing, and the value is written as a bare number.
        /// </summary>
        private string baseUnit = null;
        private decimal baseValue = 0M;
        /// <summary>
        /// Used as the precision of the "F" fixed-point format, so 3 shows 2.5 as "2.500".
        /// </summary>
        private uint decimalPlaces = 3;

        public NumericTextBox()
        {
            this.TextChanged += new EventHandler(NumericTextBox_TextChanged);

        }
        public string BaseUnit
        {
            get
            {
                return baseUnit;
            }
            set
            {
                baseUnit = value;
                UpdateDisplayedText();
            }
        }

        public uint DecimalPlaces
        {
            get
            {
                return decimalPlaces;
            }
            set
            {
                decimalPlaces = value;
                // This only repaints. The text is reformatted with the new precision the next time
                // another setter calls UpdateDisplayedText.
                this.Invalidate();
            }
        }

        public string[] LowerScalePrefixes
        {
            get
            {
                return lowerScalePrefixes;
            }
            set
            {
                lowerScalePrefixes = value;
                UpdateDisplayedText();
            }
        }

        public string[] UpperScalePrefixes
        {
            get
            {
                return upperScalePrefixes;
            }
            set
            {
                upperScalePrefixes = value;
                UpdateDisplayedText();
            }
        }

        public decimal Value
        {
            get
            {
                return baseValue;
            }
            set
            {
                baseValue = value;
                UpdateDisplayedText();
            }
        }
        private void UpdateDisplayedText()
        {
            // Removing a new delegate works because delegates compare equal by target and method.
            // Without the detach, writing Text would re-enter the handler. That handler fails on
            // text carrying a unit, and in the unitless case it would replace baseValue with its
            // rounded text, so 1.23456 would become 1.235.
            this.TextChanged -= new EventHandler(NumericTextBox_TextChanged);
            try
            {
                decimal val = baseValue;
                string unit;
                string valueFormat;
                if (String.IsNullOrEmpty(baseUnit))
                {
                    valueFormat = String.Format("F{0}", decimalPlaces);
                    this.Text = String.Format("{0}", val.ToString(valueFormat));
                    // The finally block still runs on this early return, so the handler is
                    // reattached here too.
                    return;
                }
                else
                    unit = baseUnit;
                // Zero and negative values match neither branch and keep the bare unit, so -2500
                // shows as "-2500.000  V". A value of 1 or more with a null upper table falls into
                // the lower branch, whose loop stops at once.
                if (baseValue >= 1 && upperScalePrefixes != null)
                {
                    // The loop keeps the largest prefixed power that the value reaches. With Value 2500,
                    // unit "V" and the common table: k at 1000 gives 2.5, then 10000 exceeds 2500
                    // and stops it, so the text is "2.500  kV".
                    for (int i = 0; i < upperScalePrefixes.Length; i++)
                    {
                        // Once the value falls below the power for this index, no larger prefix
                        // can apply. For example, 1500000 with the common table gives 1500 at k,
                        // then 1.5 at M, and 10^7 ends the loop, giving "1.500  MV".
                        decimal lim = (decimal)Math.Pow(10, i + 1);
                        if (baseValue < lim)
                            break;
                        // A null entry still moves on to the next power but leaves unit and val
                        // unchanged, so the last named prefix reached is the one used.
                        if (!String.IsNullOrEmpty(upperScalePrefixes[i]))
                        {
                            unit = upperScalePrefixes[i] + baseUnit;
                            val = baseValue / lim;
                        }
                    }
                }
                else if (baseValue > 0 && lowerScalePrefixes != null)
                {
                    // Below 1, prefixes are applied until the shown value reaches 1: 0.002 V with
                    // the common table gives "2.000  mV".
                    for (int i = 0; i < lowerScalePrefixes.Length; i++)
                    {
                        // The test reads val, the value already scaled, so scaling stops at the
                        // first named prefix that brings the number shown to 1 or more.
                        decimal lim = (decimal)Math.Pow(10, -i - 1);
                        if (val >= 1)
                            break;
                        if (!String.IsNullOrEmpty(lowerScalePrefixes[i]))
                        {
                            unit = lowerScalePrefixes[i] + baseUnit;
                            val = baseValue / lim;
                        }
                    }
                }
                valueFormat = String.Format("F{0}", decimalPlaces);
                // Both ToString here and TryParse in the handler use the current culture, so they
                // agree on the decimal separator.
                this.Text = String.Format("{0}  {1}", val.ToString(valueFormat), unit);
            }
            finally
            {
                this.TextChanged += new EventHandler(NumericTextBox_TextChanged);
            }
        }

        void NumericTextBox_TextChanged(object sender, EventArgs e)
        {
            decimal val;
            string txt = this.Text;
            bool success = true;
            // Only a plain number in base units parses. Text with a unit, or an empty box, fails
            // and leaves baseValue unchanged.
            success &= Decimal.TryParse(txt, out val);
            if (success)
            {
                // Store the parsed value without rewriting Text while the user is
                // typing.
                this.baseValue = val;
                this.BackColor = Color.LightGreen;
            }
            else
            {
                this.BackColor = Color.LightSalmon;
            }
        }

    }
}
