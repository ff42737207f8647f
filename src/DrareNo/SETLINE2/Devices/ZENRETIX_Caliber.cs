using System;
using System.Globalization;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// A measuring or output range: its unit, its usual bounds and the absolute bounds a setting may
    /// reach (equal to the usual bounds unless given). A special caliber is an extended range.
    /// </summary>
    public class ZENRETIX_Caliber
    {
        private readonly string name;

        public ZENRETIX_Caliber(string unit, decimal min, decimal max)
            : this(unit, min, max, min, max, false)
        {
        }

        public ZENRETIX_Caliber(string unit, decimal min, decimal max, decimal absMin, decimal absMax, bool special)
            : this(null, unit, min, max, absMin, absMax, special)
        {
        }

        public ZENRETIX_Caliber(string name, string unit, decimal min, decimal max, bool special)
            : this(name, unit, min, max, min, max, special)
        {
        }

        private ZENRETIX_Caliber(string name, string unit, decimal min, decimal max, decimal absMin, decimal absMax, bool special)
        {
            this.name = name;
            Unit = unit;
            Minimum = min;
            Maximum = max;
            AbsoluteMinimum = absMin;
            AbsoluteMaximum = absMax;
            IsSpecial = special;
        }

        public string Unit { get; private set; }
        public decimal Minimum { get; private set; }
        public decimal Maximum { get; private set; }
        public decimal AbsoluteMinimum { get; private set; }
        public decimal AbsoluteMaximum { get; private set; }
        public bool IsSpecial { get; private set; }

        /// <summary>
        /// The higher bound a measuring range takes when this caliber is chosen.
        /// </summary>
        public decimal SuggestedMaximum
        {
            get { return Maximum; }
        }

        /// <summary>
        /// The given name, else "min..max unit" (for example "4..20 mA").
        /// </summary>
        public override string ToString()
        {
            return name ?? string.Format(CultureInfo.CurrentCulture, "{0}..{1} {2}", Minimum, Maximum, Unit);
        }
    }
}
