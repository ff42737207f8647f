/*
 * Writes a device's settings into one shared configuration table of a report, and merges two such
 * reports into a comparison table. PrintConfiguration creates the table once. The device's
 * PrintConfig then adds its own rows and has its identity, HMI and channels print theirs through
 * the function-block Print, which expects the table to exist already. Every row goes through
 * PrintRow under the four column keys, and MergeConfigurations reads the same keys back to pair
 * the rows of two reports by category and parameter.
 */
using System;
using System.Drawing;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The printed configuration: one table (PRINT_CONFIG_TABLE_NAME) with a row per setting:
    /// category (the device or channel), parameter, current value ("not supported" for a setting
    /// the model lacks), details.
    /// </summary>
    public abstract partial class ZENRETIX_FunctionBlock
    {
        /// <summary>
        /// These are column keys, not captions. The columns are created under these keys and
        /// PrintRow fills them, so renaming one breaks the pairing of rows in MergeConfigurations.
        /// </summary>
        internal const string CATEGORY = "category", PARAMETER = "parameter", VALUE = "value", DETAILS = "details";

        internal static void PrintRow(ReportTable table, string category, InteractiveProperty p)
        {
            ReportGroup row = table.CreateRow();
            row.SetValue(CATEGORY, category);
            row.SetValue(PARAMETER, p.DisplayName);
            // A setting the model lacks still gets a row, with the translated not-supported text
            // in place of a value, so it still pairs up in a merged comparison.
            row.SetValue(VALUE, p.IsSupported ? DisplayText(p) : trad.tables(Trad.table.CURRENTVALUE_NS));
            row.SetValue(DETAILS, p.Description);
        }

        protected virtual void PrintConfig(AbstractReport report)
        {
            // The table is looked up rather than created, so the owning device's
            // PrintConfiguration must run first; the block's DisplayName becomes the category of
            // every row.
            ReportTable table = report.GetTable(PRINT_CONFIG_TABLE_NAME);
            foreach (InteractiveProperty p in Properties)
                PrintRow(table, DisplayName, p);
        }

        internal void Print(AbstractReport report)
        {
            PrintConfig(report);
        }
    }

    public abstract partial class ZENRETIX_ModbusBasedDevice
    {
        /// <summary>
        /// Adds the configuration table to the report and prints the device's settings into it.
        /// </summary>
        public void PrintConfiguration(AbstractReport report)
        {
            ReportTable table = report.GetTable(PRINT_CONFIG_TABLE_NAME);
            // The table is created only when missing, so printing several devices into one report
            // appends to a single table.
            if (table == null)
            {
                table = report.CreateTable(PRINT_CONFIG_TABLE_NAME, trad.access(Trad.configuration.CONFIG));
                table.AddColumn(ZENRETIX_FunctionBlock.CATEGORY, trad.tables(Trad.table.CATEGORY));
                table.AddColumn(ZENRETIX_FunctionBlock.PARAMETER, trad.tables(Trad.table.PARAMETER));
                table.AddColumn(ZENRETIX_FunctionBlock.VALUE, trad.tables(Trad.table.CURRENTVALUE));
                table.AddColumn(ZENRETIX_FunctionBlock.DETAILS, trad.tables(Trad.table.DETAILS));
            }
            PrintConfig(report);
        }

        /// <summary>
        /// The device's own settings, then its identity, HMI and the channels its model has.
        /// </summary>
        protected virtual void PrintConfig(AbstractReport report)
        {
            ReportTable table = report.GetTable(PRINT_CONFIG_TABLE_NAME);
            foreach (InteractiveProperty p in Properties)
            {
                // The online state, pictures and display name are left out; every other property
                // is printed with the product designation as its category.
                if (p != OnlineProperty && p != PicturesProperty && p != DisplayNameProperty)
                    ZENRETIX_FunctionBlock.PrintRow(table, ProductDesignation, p);
            }
            identity.Print(report);
            if (hmi != null)
                hmi.Print(report);
            // Channels are indexed from 1, and the count is capped by the model's maximum; e.g.
            // AnalogInputsCount 12 with MaxAnalogInputs 8 prints inputs 1 to 8 only.
            for (int i = 1; i <= Math.Min(AnalogInputsCount, MaxAnalogInputs); i++)
                AnalogInputs[i].Print(report);
            for (int i = 1; i <= Math.Min(AlarmsCount, MaxAlarms); i++)
                Alarms[i].Print(report);
            for (int i = 1; i <= Math.Min(AnalogOutputsCount, MaxAnalogOutputs); i++)
                AnalogOutputs[i].Print(report);
            for (int i = 1; i <= Math.Min(DiscreteOutputsCount, MaxDiscreteOutputs); i++)
                DiscreteOutputs[i].Print(report);
        }

        /// <summary>
        /// Puts two printed configurations side by side in report: a row per parameter with the value
        /// of each, the rows whose values differ highlighted.
        /// </summary>
        private const string FIRST = "value1", SECOND = "value2";

        public static void MergeConfigurations(AbstractReport report, AbstractReport first, AbstractReport second)
        {
            ReportTable merged = report.CreateTable(PRINT_CONFIG_TABLE_NAME, trad.access(Trad.configuration.CONFIG));
            merged.AddColumn(ZENRETIX_FunctionBlock.CATEGORY, trad.tables(Trad.table.CATEGORY));
            merged.AddColumn(ZENRETIX_FunctionBlock.PARAMETER, trad.tables(Trad.table.PARAMETER));
            merged.AddColumn(FIRST, "#1");
            merged.AddColumn(SECOND, "#2");
            ReportTable b = second.GetTable(PRINT_CONFIG_TABLE_NAME);
            // This is a copy of the second report's rows. Each match is removed from it, so
            // duplicated category/parameter rows pair off in order, and whatever remains had no
            // counterpart.
            System.Collections.Generic.List<ReportGroup> unmatched = new System.Collections.Generic.List<ReportGroup>(b.Rows);
            foreach (ReportGroup rowA in first.GetTable(PRINT_CONFIG_TABLE_NAME).Rows)
            {
                // Rows match on category and parameter by string value. When nothing matches, Find
                // returns null, Remove(null) removes nothing, and the second value is left empty.
                ReportGroup rowB = unmatched.Find(r => r.GetValue(ZENRETIX_FunctionBlock.CATEGORY) == rowA.GetValue(ZENRETIX_FunctionBlock.CATEGORY)
                    && r.GetValue(ZENRETIX_FunctionBlock.PARAMETER) == rowA.GetValue(ZENRETIX_FunctionBlock.PARAMETER));
                unmatched.Remove(rowB);
                MergeRow(merged, rowA, rowA.GetValue(ZENRETIX_FunctionBlock.VALUE), rowB != null ? rowB.GetValue(ZENRETIX_FunctionBlock.VALUE) : "");
            }
            // Rows found only in the second report come last, with an empty first value.
            foreach (ReportGroup rowB in unmatched)
                MergeRow(merged, rowB, "", rowB.GetValue(ZENRETIX_FunctionBlock.VALUE));
        }

        private static void MergeRow(ReportTable merged, ReportGroup source, string value1, string value2)
        {
            // Equal values get Color.Empty, meaning no highlight; any difference turns the whole
            // row yellow, e.g. "mA" against "V" for the same parameter.
            Color color = value1 == value2 ? Color.Empty : Color.Yellow;
            ReportGroup row = merged.CreateRow();
            row.SetValue(ZENRETIX_FunctionBlock.CATEGORY, source.GetValue(ZENRETIX_FunctionBlock.CATEGORY), color);
            row.SetValue(ZENRETIX_FunctionBlock.PARAMETER, source.GetValue(ZENRETIX_FunctionBlock.PARAMETER), color);
            row.SetValue(FIRST, value1, color);
            row.SetValue(SECOND, value2, color);
        }
    }
}
