using System;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// What alarms and outputs share: the input they follow (InputAssignmentProperty, 1-based).
    /// They listen to that input's CaliberChanged and refit their ranges in CaliberChanged().
    /// </summary>
    public abstract class ZENRETIX_Output : ZENRETIX_FunctionBlock
    {
        public const int DEFAULT_INPUT_ASSIGNMENT = 1;

        public readonly InteractiveDecimal InputAssignmentProperty;
        private ZENRETIX_Input assigned;

        protected ZENRETIX_Output(ZENRETIX_ModbusBasedDevice parent, int id, string keyPrefix, string name, string assignmentName)
            : base(parent, id, keyPrefix + id, name)
        {
            InputAssignmentProperty = Add("InputAssignment", new InteractiveDecimal(parent, assignmentName, false, DEFAULT_INPUT_ASSIGNMENT, 1, Math.Max(1, parent.MaxAnalogInputs)), null);
            InputAssignmentProperty.PropertyUpdated += delegate { Assign(); };
            InputAssignmentProperty.PropertyWritten += delegate { Assign(); };
        }

        /// <summary>
        /// The input followed, or null when the assignment names none.
        /// </summary>
        public ZENRETIX_Input AnalogInput
        {
            get
            {
                int i = (int)InputAssignmentProperty.Value;
                return i >= 1 && i < parentDevice.AnalogInputs.Length ? parentDevice.AnalogInputs[i] : null;
            }
        }

        /// <summary>
        /// Follows the assigned input; the derived constructors call it once their settings exist.
        /// </summary>
        protected void Assign()
        {
            if (assigned != null)
                UnregisterEvents(assigned);
            assigned = AnalogInput;
            if (assigned != null)
                RegisterEvents(assigned);
            CaliberChanged();
        }

        protected virtual void RegisterEvents(ZENRETIX_Input ai)
        {
            ai.CaliberChanged += AnalogInput_CaliberChanged;
        }

        protected virtual void UnregisterEvents(ZENRETIX_Input ai)
        {
            ai.CaliberChanged -= AnalogInput_CaliberChanged;
        }

        private void AnalogInput_CaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args)
        {
            CaliberChanged();
        }

        protected virtual void CaliberChanged()
        {
        }

        /// <summary>
        /// Range, scale and decimals of a value expressed in the assigned input's display unit.
        /// </summary>
        protected void FitToInput(ScalableValue v, decimal minimum, decimal maximum)
        {
            ZENRETIX_Input ai = AnalogInput;
            v.Minimum = minimum;
            v.Maximum = maximum;
            if (ai != null)
            {
                v.ScaleRow = (int)ai.FormattedValueDecimalsProperty.Value;
                v.ScaleColumn = ai.CaliberIndex;
                v.Decimals = v.DecimalsSensitive ? v.ScaleRow : 3;
            }
        }

        public override void Dispose()
        {
            if (assigned != null)
                UnregisterEvents(assigned);
            base.Dispose();
        }
    }

    /// <summary>
    /// A discrete (on/off) output.
    /// </summary>
    public class ZENRETIX_DiscreteOutput : ZENRETIX_Output
    {
        public ZENRETIX_DiscreteOutput(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id, "DiscreteOutput", string.Format(Trad.GetString("ZENRETIX_DI_X"), id), Trad.GetString("ZENRETIX_OUTPUT_ASSIGNED_TO"))
        {
            Assign();
        }
    }
}
