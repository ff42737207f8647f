/*
 * Holds what identifies a device and how many channels of each kind it has, all built in the
 * constructor and kept in public fields. The model is a ModelList fed by the virtual
 * AvailableModels, so a model name read from the instrument that the list lacks stops the read
 * with UnsupportedDeviceException. Three virtual handlers, all empty here, are hooked after every
 * property exists: one for a written model and two for updated output counts. A subclass overrides
 * them to derive the family and counts from the model.
 */
using System;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Who the device is: serial number, model (one of AvailableModels), family, firmware, comment,
    /// and how many inputs, alarms and outputs the model has. Writing the model runs
    /// ProductModelProperty_PropertyWritten, where a model sets its family and counts.
    /// </summary>
    public class ZENRETIX_Identification : ZENRETIX_FunctionBlock
    {
        public readonly InteractiveString SerialNumberProperty;
        public readonly InteractiveList ProductModelProperty;
        public readonly InteractiveDecimal ProductFamilyProperty;
        public readonly InteractiveDecimal FirmwareIndexProperty;
        public readonly InteractiveString FirmwareVersionProperty;
        public readonly InteractiveString CommentProperty;
        public readonly InteractiveDecimal AnalogInputsCountProperty;
        public readonly InteractiveDecimal AlarmsCountProperty;
        public readonly InteractiveDecimal AnalogOutputsCountProperty;
        public readonly InteractiveDecimal DiscreteOutputsCountProperty;

        public ZENRETIX_Identification(ZENRETIX_ModbusBasedDevice parent)
            : base(parent, 1, "Identity", trad.identification(Trad.identity.DEVICE_IDENTITY))
        {
            // AvailableModels is virtual and is read here, inside the base constructor, before a
            // subclass constructor body runs, so an override must not depend on fields that the
            // subclass sets in its own constructor.
            ProductModelProperty = Add("ProductModel", new ModelList(parent, trad.identification(Trad.identity.MODEL), AvailableModels), trad.identification(Trad.identity.MODEL_DESC));
            SerialNumberProperty = Add("SerialNumber", new InteractiveString(parent, trad.identification(Trad.identity.SERIALNUMBER), false, ""), trad.identification(Trad.identity.SERIALNUMBER_DESC));
            // The family ranges from 0 to 65535 (ushort.MaxValue).
            ProductFamilyProperty = Add("ProductFamily", Count(trad.identification(Trad.identity.PRODUCT_FAMILY), 0, ushort.MaxValue), null);
            FirmwareIndexProperty = Add("FirmwareIndex", Count(trad.identification(Trad.identity.FIRMWARE_INDEX), 0, 255), null);
            FirmwareVersionProperty = Add("FirmwareVersion", new InteractiveString(parent, trad.identification(Trad.identity.FIRMWARE_VERSION), true, ""), trad.identification(Trad.identity.FIRMWARE_VERSION_DESC));
            CommentProperty = Add("Comment", new InteractiveString(parent, trad.identification(Trad.identity.COMMENT), false, ""), trad.identification(Trad.identity.COMMENT_DESC));
            // Each count starts at the device's maximum and may go down to zero; with
            // MaxAnalogInputs 2 the count starts at 2 and ranges 0..2. The maxima are virtual
            // members of the device, already fixed when the device builds its identity.
            AnalogInputsCountProperty = Add("AnalogInputsCount", Count(trad.identification(Trad.identity.ANALOGINPUTSCOUNT), parent.MaxAnalogInputs, parent.MaxAnalogInputs), null);
            AlarmsCountProperty = Add("AlarmsCount", Count(trad.identification(Trad.identity.ALARMSCOUNT), parent.MaxAlarms, parent.MaxAlarms), null);
            AnalogOutputsCountProperty = Add("AnalogOutputsCount", Count(trad.identification(Trad.identity.ANALOGOUTPUTSCOUNT), parent.MaxAnalogOutputs, parent.MaxAnalogOutputs), null);
            DiscreteOutputsCountProperty = Add("DiscreteOutputsCount", Count("Discrete outputs", parent.MaxDiscreteOutputs, parent.MaxDiscreteOutputs), null);

            // Hooked only after every property above exists, so a handler may touch any of them.
            ProductModelProperty.PropertyWritten += ProductModelProperty_PropertyWritten;
            AnalogOutputsCountProperty.PropertyUpdated += AnalogOutputsCountProperty_PropertyUpdated;
            DiscreteOutputsCountProperty.PropertyUpdated += DiscreteOutputsCountProperty_PropertyUpdated;
        }

        /// <summary>
        /// The model list: a model read from the instrument that it doesn't hold is another
        /// instrument, refused.
        /// </summary>
        private class ModelList : InteractiveList
        {
            public ModelList(InteractiveObject io, string name, string[] models)
                : base(io, name, false, models, -1)
            {
            }

            /// <summary>
            /// Refuses only a non-null text that is neither one of the Items nor an integer; null
            /// and numeric text, taken as an index, pass on to the base update.
            /// </summary>
            public override void Update(string s)
            {
                int index;
                // With Items {"A", "B"}: "A" passes, "2" passes because it parses as an int, and
                // "C" throws. With the empty default list, every non-numeric model name throws.
                if (s != null && !Items.Contains(s) && !int.TryParse(s, out index))
                    throw new UnsupportedDeviceException();
                base.Update(s);
            }
        }

        /// <summary>
        /// Builds a count whose default value and upper bound are given, with zero as its lower
        /// bound.
        /// </summary>
        private InteractiveDecimal Count(string name, decimal defaultValue, decimal maximum)
        {
            return new InteractiveDecimal(parentDevice, name, true, defaultValue, 0, maximum);
        }

        public virtual string[] AvailableModels
        {
            // No models here, so a subclass must list its own models or ModelList refuses every
            // named model read.
            get { return new string[0]; }
        }

        public string ProductModel
        {
            get { return ProductModelProperty.Value; }
            // Goes through Write, not Update, so setting the model raises PropertyWritten and runs
            // ProductModelProperty_PropertyWritten.
            set { ProductModelProperty.Write(value); }
        }

        public decimal FirmwareIndex
        {
            // Comes from a setting bounded to 0..255.
            get { return FirmwareIndexProperty.Value; }
        }

        /// <summary>
        /// A model sets its family and counts here.
        /// </summary>
        protected virtual void ProductModelProperty_PropertyWritten(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Runs on every update of the analog output count; it does nothing here.
        /// </summary>
        protected virtual void AnalogOutputsCountProperty_PropertyUpdated(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Runs on every update of the discrete output count; it does nothing here.
        /// </summary>
        protected virtual void DiscreteOutputsCountProperty_PropertyUpdated(object sender, EventArgs args)
        {
        }
    }
}
