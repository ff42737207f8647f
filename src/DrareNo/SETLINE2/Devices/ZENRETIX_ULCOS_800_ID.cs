/*
 * Identifies ULCOS 800 models through three parallel arrays indexed like SupportedModels, giving
 * each model a family number, relay count and analog-output count. The handler for a written
 * product model copies these into the count properties. The constructor selects index 2, and Reset
 * re-raises the write notification so the counts follow the restored model. The comment property
 * is removed, and its row is deleted from the printed configuration.
 */
using System;

using DrareNo.SETLINE2;

namespace DrareNo.SETLINE2.Devices
{
public class ZENRETIX_ULCOS_800_ID : ZENRETIX_Identification
{
    #region Private fields
    // Relays
    private readonly int[] ModelRelaysCount			    = { 2, 0, 2 };
    private readonly int[] ModelAnalogOutputsCount		= { 0, 1, 2 };
    private readonly int[] Family						= { 820, 800, 820 };
    #endregion

    #region Public fields
    public static readonly string[] SupportedModels = new string[] {"820F0", "800F1", "820F2"};
    #endregion
    public ZENRETIX_ULCOS_800_ID(ZENRETIX_ModbusBasedDevice parent) : base(parent)
    {
        ProductModelProperty.DefaultIndex	= 2;
		ProductModelProperty.Write			(2);

		Remove(CommentProperty);
    }

    public override void Reset()
    {
        base.Reset();
        ProductModelProperty.OnPropertyWritten();
    }

    #region Public properties
    public override string[] AvailableModels
    {
        get
        {
            return SupportedModels;
        }
    }
    #endregion

    #region Protected handlers
    protected override void ProductModelProperty_PropertyWritten(object sender, EventArgs args)
    {
        int index						= ProductModelProperty.Index;
        
		ProductFamilyProperty.Update			 (Family[index]);
        AnalogInputsCountProperty.Update		 (1);
        // The relay count becomes the alarm count. For example, index 2 (820F2) gives 2 alarms, 2
        // analog outputs and family 820, and every model gets exactly one analog input.
        AlarmsCountProperty.Update				 (ModelRelaysCount[index]);
		AnalogOutputsCountProperty.Update		 (ModelAnalogOutputsCount[index]);
    }
	protected override void AnalogOutputsCountProperty_PropertyUpdated(object sender, EventArgs args)
	{

	}

	protected override void DiscreteOutputsCountProperty_PropertyUpdated(object sender, EventArgs args)
	{
	}
    #endregion

    #region Public methods
    public static bool Exists(string modelName)
    {
        foreach (string s in SupportedModels)
        {
            // A match needs CompareTo to return 0. A null modelName compares greater, so it never
            // matches and the method returns false.
            if (s.CompareTo(modelName) == 0)
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    protected override void PrintConfig(AbstractReport report)
    {
        base.PrintConfig(report);

        ReportTable table = report.GetTable(ZENRETIX_Identification.PRINT_CONFIG_TABLE_NAME);

        // Looks up the row by the comment's display name and deletes it, so the report agrees with
        // the property removed in the constructor.
        ReportGroup comment = table.FindRowByContent(CommentProperty.DisplayName);

        table.DeleteRow(comment);
    }
}
}
