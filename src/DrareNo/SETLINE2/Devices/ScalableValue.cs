using System;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// A decimal setting or reading that the device holds in another scale: RawValue = Value x Scale.
    /// The scale is FixedScale when set, else the cell [ScaleRow, ScaleColumn] of ScalesGrid (or of
    /// InputScales), else OutputScales[ScaleColumn], else 1; the owning channel picks the row and
    /// column (its decimals and caliber). Valid is false while the device reports no usable value.
    /// DecimalsSensitive and ResolutionSensitive values are shown with the owner's Decimals.
    /// </summary>
    public class ScalableValue : InteractiveDecimal
    {
        private bool valid = true;

        public ScalableValue(InteractiveObject io, string name, bool readOnly, decimal defaultValue, decimal minimum, decimal maximum)
            : base(io, name, readOnly, defaultValue, minimum, maximum)
        {
            Decimals = 3;
        }

        public decimal[,] ScalesGrid { get; set; }
        public decimal[,] InputScales { get; set; }
        public decimal[] OutputScales { get; set; }
        public decimal FixedScale { get; set; }
        public int ScaleRow { get; set; }
        public int ScaleColumn { get; set; }
        public bool DecimalsSensitive { get; set; }
        public bool ResolutionSensitive { get; set; }
        public int Decimals { get; set; }

        public bool Valid
        {
            get { return valid; }
            set
            {
                if (valid != value)
                {
                    valid = value;
                    OnPropertyChanged();
                }
            }
        }

        public decimal Scale
        {
            get
            {
                if (FixedScale != 0)
                    return FixedScale;
                decimal[,] grid = ScalesGrid ?? InputScales;
                if (grid != null && ScaleRow < grid.GetLength(0) && ScaleColumn < grid.GetLength(1))
                    return grid[ScaleRow, ScaleColumn];
                if (OutputScales != null && ScaleColumn < OutputScales.Length)
                    return OutputScales[ScaleColumn];
                return 1;
            }
        }

        public decimal RawValue
        {
            get { return Value * Scale; }
        }

        public void RawUpdate(decimal raw)
        {
            Valid = true;
            Update(raw / Scale);
        }

        public void RawUpdate(int raw)
        {
            RawUpdate((decimal)raw);
        }

        /// <summary>
        /// A float that no decimal holds (NaN, infinite, beyond decimal's range) makes the value
        /// invalid and keeps the last one.
        /// </summary>
        public void RawUpdate(float raw)
        {
            if (float.IsNaN(raw) || float.IsInfinity(raw) || Math.Abs(raw) > 7.9e27f)
                Valid = false;
            else
                RawUpdate((decimal)raw);
        }

        /// <summary>
        /// The value as text with its decimals.
        /// </summary>
        public override string ToString()
        {
            return Valid ? Value.ToString("F" + Decimals) : "---";
        }
    }

    /// <summary>
    /// The measured value of an input.
    /// </summary>
    public class ScalableInputValue : ScalableValue
    {
        public ScalableInputValue(InteractiveObject io, string name)
            : base(io, name, true, 0, decimal.MinValue, decimal.MaxValue)
        {
        }
    }

    /// <summary>
    /// A setting holding the index of one item among Items (a caliber, a trigger, a function...),
    /// kept as a decimal as the device holds it.
    /// </summary>
    public class InteractiveChoice : InteractiveDecimal
    {
        private readonly Func<Array> items;

        public InteractiveChoice(InteractiveObject io, string name, decimal defaultIndex, Func<Array> items)
            : base(io, name, false, defaultIndex, 0, 0)
        {
            this.items = items;
        }

        /// <summary>
        /// The items offered, read when asked for (they may depend on other settings).
        /// </summary>
        public Array Items
        {
            get { return items() ?? new object[0]; }
        }

        /// <summary>
        /// The chosen item, or null when the index is out of the list.
        /// </summary>
        public object Item
        {
            get { return Value >= 0 && Value < Items.Length ? Items.GetValue((int)Value) : null; }
        }
    }

    /// <summary>
    /// A linearisation table of an input: pairs of (input, displayed) points.
    /// </summary>
    public class ZENRETIX_InputTable : InteractiveTable
    {
        public ZENRETIX_InputTable(InteractiveObject io, string name)
            : base(io, name, false, new decimal[0], new decimal[0])
        {
        }
    }
}
