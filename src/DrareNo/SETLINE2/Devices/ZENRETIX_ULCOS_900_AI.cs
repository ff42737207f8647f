/*
 * Models a universal analog input whose caliber setting depends on the selected input type. One
 * choice per type holds that type's caliber list, and CaliberProperty picks the active choice from
 * Type, so Caliber and CaliberIndex follow the type in use. The constructor builds all the
 * choices, passes each to WatchCaliber, marks the potentiometer caliber and the display unit as
 * unsupported, and only then calls OnCaliberChanged. While CurrentCaliberProperty is still null,
 * which is during the base constructor, Caliber and CaliberIndex return fixed fallbacks.
 */
using System;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The universal input of the ULCOS 900 (and CUB233 .200): current, voltage, resistance, RTD or
    /// thermocouple (MeasuredValueType, an index into SupportedInputTypes), each with its caliber
    /// list; the caliber in use is the one of the type. Linear, square root or segment function,
    /// resistance segments (firmware 1.10 and later). No display unit choice, no potentiometer.
    /// </summary>
    public class ZENRETIX_ULCOS_900_AI : ZENRETIX_ScalableInput
    {
        /// <summary>
        /// These are the types offered through AvailableTypes; any type without its own case in
        /// CaliberProperty uses the current calibers.
        /// </summary>
        public static readonly ZENRETIX_Input.Types[] SupportedInputTypes = { Types.AI_I, Types.Volt_DC, Types.STD_RES, Types.T_RES, Types.T_mV };
        public static readonly ZENRETIX_Input.Functions[] SupportedFunctions = { Functions.Linear, Functions.SquareRoot, Functions.Segments };
        public static readonly ZENRETIX_Caliber[] CurrentCalibers = { new ZENRETIX_Caliber("mA", 0, 20, 0, 22, false), new ZENRETIX_Caliber("mA", 4, 20, 0, 22, false) };
        public static readonly ZENRETIX_Caliber[] VoltageCalibers = { new ZENRETIX_Caliber("V", 0, 10, 0, 11, false), new ZENRETIX_Caliber("V", 0, 1, 0, 1.1m, false) };
        public static readonly ZENRETIX_Caliber[] ResistanceCalibers = { new ZENRETIX_Caliber("Ω", 0, 400), new ZENRETIX_Caliber("Ω", 0, 4000) };
        public static readonly ZENRETIX_Caliber[] RtdSensors = { new ZENRETIX_Caliber("Pt100", "°C", -200, 850, false), new ZENRETIX_Caliber("Pt1000", "°C", -200, 850, false), new ZENRETIX_Caliber("Ni100", "°C", -60, 180, false) };
        public static readonly ZENRETIX_Caliber[] Thermocouples = { new ZENRETIX_Caliber("J", "°C", -210, 1200, false), new ZENRETIX_Caliber("K", "°C", -270, 1372, false), new ZENRETIX_Caliber("T", "°C", -270, 400, false), new ZENRETIX_Caliber("S", "°C", -50, 1768, false) };
        public static readonly string[] TemperatureUnits = { "°C", "°F" };

        public readonly InteractiveChoice CurrentCaliberProperty;
        public readonly InteractiveChoice VoltageCaliberProperty;
        public readonly InteractiveChoice ResistanceCaliberProperty;
        public readonly InteractiveChoice PotentiometerCaliberProperty;
        public readonly InteractiveChoice RtdSensorProperty;
        public readonly InteractiveChoice ThermocoupleProperty;
        public readonly InteractiveBoolean ExternalColdJunctionCompensationProperty;
        public readonly InteractiveChoice TemperatureUnitProperty;
        public readonly ZENRETIX_InputTable ResistanceSegmentsProperty;

        public ZENRETIX_ULCOS_900_AI(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            // The current choice defaults to index 1, the same entry Caliber falls back to before
            // the choices exist; the other choices default to their first entry.
            CurrentCaliberProperty = Choice("CurrentCaliber", trad.calibers(Trad.caliber.CURRENT_DESC), 1, CurrentCalibers);
            VoltageCaliberProperty = Choice("VoltageCaliber", trad.calibers(Trad.caliber.VOLTAGE_DESC), 0, VoltageCalibers);
            ResistanceCaliberProperty = Choice("ResistanceCaliber", trad.calibers(Trad.caliber.RESISTANCE), 0, ResistanceCalibers);
            // This choice has no caliber list and is marked unsupported below, so the printed
            // configuration shows it with the not-supported text.
            PotentiometerCaliberProperty = Choice("PotentiometerCaliber", trad.calibers(Trad.caliber.POTENTIOMETER), 0, null);
            RtdSensorProperty = Choice("RtdSensor", trad.calibers(Trad.caliber.RTDSENSOR), 0, RtdSensors);
            ThermocoupleProperty = Choice("Thermocouple", trad.calibers(Trad.caliber.THERMOCOUPLE), 0, Thermocouples);
            TemperatureUnitProperty = Choice("TemperatureUnit", trad.inputs(Trad.input.TEMPERATUREUNIT), 0, TemperatureUnits);
            ExternalColdJunctionCompensationProperty = Add("ExternalColdJunctionCompensation", new InteractiveBoolean(parent, trad.inputs(Trad.input.EXTERNALCJC), false, false), trad.inputs(Trad.input.EXTERNALCJC_DESC));
            ResistanceSegmentsProperty = Add("ResistanceSegments", new ZENRETIX_InputTable(parent, trad.inputs(Trad.input.RESISTANCEPOINTS)), trad.inputs(Trad.input.RESISTANCEPOINTS_DESC));
            PotentiometerCaliberProperty.IsSupported = false;
            DisplayUnitProperty.IsSupported = false;
            foreach (ScalableValue v in new ScalableValue[] { FormattedValueProperty, FormattedValueMinimumProperty, FormattedValueMaximumProperty, FormattedValueLowerLimitProperty,
                FormattedValueHigherLimitProperty, FormattedValueOffsetProperty, CutOffValueProperty, SimulatedValueProperty })
            {
                v.DecimalsSensitive = true;
            }
            // This runs only after every choice is assigned, because CaliberProperty may return
            // any of them and an earlier call could get a null field.
            OnCaliberChanged();
        }

        private InteractiveChoice Choice(string key, string name, decimal defaultIndex, Array items)
        {
            // The lambda captures the items array, so the choice always gets the same static list
            // back; the description is left null.
            InteractiveChoice choice = Add(key, new InteractiveChoice(parentDevice, name, defaultIndex, () => items), null);
            WatchCaliber(choice);
            return choice;
        }

        public override Types[] AvailableTypes
        {
            get { return SupportedInputTypes; }
        }

        public override Functions[] AvailableFunctions
        {
            get { return SupportedFunctions; }
        }

        /// <summary>
        /// The caliber choice of the type in use.
        /// </summary>
        private InteractiveChoice CaliberProperty
        {
            get
            {
                // For example, Types.T_mV selects the thermocouple list and Types.T_RES the RTD
                // sensors; Types.AI_I, and any type not listed here, falls to the current
                // calibers.
                switch (Type)
                {
                    case Types.Volt_DC: return VoltageCaliberProperty;
                    case Types.STD_RES: return ResistanceCaliberProperty;
                    case Types.T_RES: return RtdSensorProperty;
                    case Types.T_mV: return ThermocoupleProperty;
                    default: return CurrentCaliberProperty;
                }
            }
        }

        public override ZENRETIX_Caliber Caliber
        {
            // CurrentCaliberProperty is null only before this constructor assigns it, so a call
            // from the base constructor gets CurrentCalibers[1]. After that, the item of the
            // type's choice is returned, or null if that item is not a ZENRETIX_Caliber.
            get { return CurrentCaliberProperty != null ? CaliberProperty.Item as ZENRETIX_Caliber : CurrentCalibers[1]; }
        }

        public override int CaliberIndex
        {
            // This uses the same null guard as Caliber; otherwise it returns the selected index of
            // the type's choice, e.g. 1 for the second thermocouple when Type is T_mV.
            get { return CurrentCaliberProperty != null ? (int)CaliberProperty.Value : 0; }
        }

        public ZENRETIX_Caliber CurrentCaliber
        {
            get { return CurrentCaliberProperty.Item as ZENRETIX_Caliber; }
            // Array.IndexOf finds the value in the static list and gives -1 for a caliber not in
            // it; WriteOrUpdate receives the index, not the caliber.
            set { WriteOrUpdate(CurrentCaliberProperty, Array.IndexOf(CurrentCalibers, value)); }
        }

        public ZENRETIX_Caliber VoltageCaliber
        {
            get { return VoltageCaliberProperty.Item as ZENRETIX_Caliber; }
            // This follows the same pattern on the voltage list; both setters act on their own
            // choice whatever Type is in use.
            set { WriteOrUpdate(VoltageCaliberProperty, Array.IndexOf(VoltageCalibers, value)); }
        }

        public override decimal DefaultDecimals
        {
            // The default is one decimal unless a derived class overrides it.
            get { return 1; }
        }
    }
}
