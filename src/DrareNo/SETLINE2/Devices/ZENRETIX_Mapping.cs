using System;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Value conversions the ZENRETIX mappings share.
    /// </summary>
    public static class ZENRETIX_Mapping
    {
        /// <summary>
        /// A value in the ULCOS deflated form back to a decimal: unit 1 multiplies by 1000 (kilo),
        /// decimals 1..3 divide by 10^decimals. For example 2036, 0, 2 gives 20.36.
        /// </summary>
        public static decimal InflateValue(decimal value, byte unit, byte decimals)
        {
            if (unit == 1)
                value *= 1000;
            if (decimals >= 1 && decimals <= 3)
                value /= (decimal)Math.Pow(10, decimals);
            return value;
        }

        /// <summary>
        /// When either value is the input's overflow or underflow indication, both take it, so the
        /// displayed and measured values tell the same condition (overflow first).
        /// </summary>
        public static void AlignInputConditions(ZENRETIX_Input input, ref float formatted, ref float measured)
        {
            if (formatted == input.OverflowIndication || measured == input.OverflowIndication)
            {
                formatted = measured = input.OverflowIndication;
            }
            else if (formatted == input.UnderflowIndication || measured == input.UnderflowIndication)
            {
                formatted = measured = input.UnderflowIndication;
            }
        }
    }
}
