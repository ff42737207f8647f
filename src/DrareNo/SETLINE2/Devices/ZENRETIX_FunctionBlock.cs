using System;
using System.Globalization;
using System.Threading;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// One part of a ZENRETIX device (identity, HMI, an input, an alarm, an output): the settings it
    /// registers under keys "Prefix.Name" (the keys the settings file stores), reset, printed one row
    /// each into the configuration table, and edited by the editors. Live values are fields only.
    /// </summary>
    public abstract partial class ZENRETIX_FunctionBlock : PropertyStub
    {
        public const string PRINT_CONFIG_TABLE_NAME = "configuration";

        protected static readonly Trad trad = new Trad(Thread.CurrentThread.CurrentUICulture);
        protected readonly ZENRETIX_ModbusBasedDevice parentDevice;
        private readonly string keyPrefix;
        private readonly int id;

        protected ZENRETIX_FunctionBlock(ZENRETIX_ModbusBasedDevice parent, int id, string keyPrefix, string name)
            : base(name)
        {
            parentDevice = parent;
            this.id = id;
            this.keyPrefix = keyPrefix;
        }

        public int ID
        {
            get { return id; }
        }

        public ZENRETIX_ModbusBasedDevice Device
        {
            get { return parentDevice; }
        }

        public virtual bool IsConfigurable
        {
            get { return true; }
        }

        /// <summary>
        /// Registers a setting under "Prefix.key" with its description, and gives it back.
        /// </summary>
        protected T Add<T>(string key, T property, string description) where T : InteractiveProperty
        {
            property.Description = description;
            Add(keyPrefix + "." + key, property);
            return property;
        }

        /// <summary>
        /// Every setting back to its default.
        /// </summary>
        public virtual void Reset()
        {
            foreach (InteractiveProperty p in Properties)
            {
                p.Reset();
            }
        }

        /// <summary>
        /// The value as the settings file keeps it (invariant culture; a table as "x;y" pairs
        /// separated by '|').
        /// </summary>
        internal static string ToText(InteractiveProperty p)
        {
            if (p is InteractiveDecimal)
                return ((InteractiveDecimal)p).Value.ToString(CultureInfo.InvariantCulture);
            if (p is InteractiveBoolean)
                return ((InteractiveBoolean)p).Value.ToString();
            if (p is InteractiveString)
                return ((InteractiveString)p).Value;
            InteractiveTable t = (InteractiveTable)p;
            string[] pairs = new string[t.Size];
            for (int i = 0; i < t.Size; i++)
                pairs[i] = string.Format(CultureInfo.InvariantCulture, "{0};{1}", t.GetX(i), t.GetY(i));
            return string.Join("|", pairs);
        }

        /// <summary>
        /// Updates the property from its settings file text (or writes it, as an edit).
        /// </summary>
        internal static void FromText(InteractiveProperty p, string text, bool write)
        {
            if (p is InteractiveDecimal)
            {
                decimal v = decimal.Parse(text, CultureInfo.InvariantCulture);
                if (write) ((InteractiveDecimal)p).Write(v); else ((InteractiveDecimal)p).Update(v);
            }
            else if (p is InteractiveBoolean)
            {
                if (write) ((InteractiveBoolean)p).Write(bool.Parse(text)); else ((InteractiveBoolean)p).Update(bool.Parse(text));
            }
            else if (p is InteractiveString)
            {
                if (write) ((InteractiveString)p).Write(text); else ((InteractiveString)p).Update(text);
            }
            else
            {
                decimal[] x, y;
                ParseTable(text, out x, out y);
                if (write) ((InteractiveTable)p).Write(x, y); else ((InteractiveTable)p).Update(x, y);
            }
        }

        /// <summary>
        /// The points of a table in its settings file text.
        /// </summary>
        internal static void ParseTable(string text, out decimal[] x, out decimal[] y)
        {
            string[] pairs = text.Length == 0 ? new string[0] : text.Split('|');
            x = new decimal[pairs.Length];
            y = new decimal[pairs.Length];
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] xy = pairs[i].Split(';');
                x[i] = decimal.Parse(xy[0], CultureInfo.InvariantCulture);
                y[i] = decimal.Parse(xy[1], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The value as shown to the user: a choice's item, Yes/No, a table's point count.
        /// </summary>
        internal static string DisplayText(InteractiveProperty p)
        {
            if (p is InteractiveChoice)
                return Convert.ToString(((InteractiveChoice)p).Item);
            if (p is ScalableValue)
                return p.ToString();
            if (p is InteractiveDecimal)
                return ((InteractiveDecimal)p).Value.ToString(CultureInfo.CurrentCulture);
            if (p is InteractiveBoolean)
                return Trad.GetString(((InteractiveBoolean)p).Value ? "APP_YES" : "APP_NO");
            if (p is InteractiveString)
                return ((InteractiveString)p).Value;
            return ((InteractiveTable)p).Size.ToString();
        }
    }
}
