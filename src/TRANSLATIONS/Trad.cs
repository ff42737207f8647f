/*
 * Looks up localized text from resources embedded in this assembly. Each instance method builds a
 * ResourceManager for one resource base name, passes the key's enum member name as the resource
 * name, and releases the manager before returning. The constructor sets the calling thread's UI
 * culture, and the lookups then use that culture. A separate static ResourceManager for the
 * Strings resources is shared by every caller, created lazily or by Load, dropped by Unload, and
 * used under one lock. GetColor builds on the static GetString to turn a stored text such as a
 * Color. name into a Color.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using TRANSLATIONS.Resources;

namespace TRANSLATIONS
{
    public class Trad
    {
        /// <summary>
        /// Every read, creation and release of stringsRM happens inside a lock on this object, so
        /// Load or Unload cannot release the manager while a GetString call on another thread is
        /// using it.
        /// </summary>
        private static readonly object _lock_ = new object();
        /// <summary>
        /// Shared by all instances and all threads; null before the first Load or GetString, and
        /// again after Unload.
        /// </summary>
        private static ResourceManager stringsRM;

        /// <summary>
        /// The culture change outlives this instance: it stays on the calling thread, so later
        /// lookups on that thread, the static ones included, also use it.
        /// </summary>
        public Trad(CultureInfo infoCulture)
        {
            setCultureInfo(infoCulture);
        }

        private void setCultureInfo(CultureInfo newCulture)
        {
            // Only the current thread is changed; lookups made on other threads keep their own UI
            // culture.
            Thread.CurrentThread.CurrentUICulture = newCulture;
        }

        /// <summary>
        /// Each lookup works the same way: a new manager for one base name, the enum member name as
        /// the key (configuration.LEVEL_FULL looks up "LEVEL_FULL" in resConfig), and
        /// ReleaseAllResources in finally, which runs after GetString's result has been computed. A
        /// name with no resource gives null.
        /// </summary>
        public string access(configuration key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.config.resConfig", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string alarms(alarm key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.alarm.resAlarm", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string alternatingInputLabels(alternatingInput key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.alternatingInputPanel.resAlternatingInputPanel", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string calibers(caliber key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.calibers.resCalibers", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string displays(display key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.display.resDisplay", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string diverse(miscellaneous key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.miscellaneous.resMiscellaneous", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string firmwareUpgrage(upgradeFirmware key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.firmwareUpgrade.resFirmwareUpgrade", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string HMIResources(HMI key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.HMI.resHMI", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string identification(identity key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.identification.resIdentification", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        /// <summary>
        /// IgnoreCase has to be set before GetString runs, because it only affects lookups made
        /// after it is set.
        /// </summary>
        public string inputs(input key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.input.resInput", GetType().Assembly);
            // measuredValue and MEASUREDVALUE differ only in case, which a .resx cannot hold twice.
            manager.IgnoreCase = true;
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        /// <summary>
        /// Unlike its neighbours this takes a plain string, so any text can be looked up. ToString
        /// returns the same string, and a null key throws inside the try while finally still
        /// releases the manager.
        /// </summary>
        public string measuredTypes(string key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.measuredTypes.resMeasuredTypes", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string modbusResources(modbus key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.modbus.resModbus", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string outputs(output key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.output.resOutput", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string simulation(simulate key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.simulation.resSimulation", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string tables(table key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.tables.resTables", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        public string unitCategorie(unitCategories key)
        {
            ResourceManager manager = new ResourceManager("TRANSLATIONS.Resources.unitGroup.resUnitGroup", GetType().Assembly);
            try { return manager.GetString(key.ToString()); }
            finally { manager.ReleaseAllResources(); }
        }

        /// <summary>
        /// Replaces the shared manager: the old one is released and a new, empty one is created.
        /// Resources are loaded again on the next lookup.
        /// </summary>
        public static void Load()
        {
            lock (_lock_)
            {
                if (stringsRM != null)
                {
                    stringsRM.ReleaseAllResources();
                    stringsRM = null;
                }
                stringsRM = new ResourceManager("TRANSLATIONS.Strings", Assembly.GetExecutingAssembly());
            }
        }

        /// <summary>
        /// Frees the shared manager without replacing it. This does not disable lookups, because
        /// the next GetString creates a new manager.
        /// </summary>
        public static void Unload()
        {
            lock (_lock_)
            {
                if (stringsRM != null)
                {
                    stringsRM.ReleaseAllResources();
                    stringsRM = null;
                }
            }
        }

        /// <summary>
        /// Creating the manager inside the lock stops two threads from each building one. The
        /// lookup uses the calling thread's CurrentUICulture, as set by the constructor, and
        /// returns null for an unknown key.
        /// </summary>
        public static string GetString(string key)
        {
            lock (_lock_)
            {
                if (stringsRM == null)
                    stringsRM = new ResourceManager("TRANSLATIONS.Strings", Assembly.GetExecutingAssembly());
                return stringsRM.GetString(key);
            }
        }

        /// <summary>
        /// The stored text must carry a Color. prefix. For "Color.Red", Substring(6) removes the
        /// six prefix characters and Color.FromName("Red") is returned.
        /// </summary>
        public static Color GetColor(string key)
        {
            string colorText = GetString(key);
            // A missing key makes GetString return null, so this line then throws a
            // NullReferenceException. Text without the prefix throws a plain Exception.
            if (!colorText.StartsWith("Color."))
                throw new Exception();
            colorText = colorText.Substring(6);
            // An unrecognised name does not throw here; FromName returns a Color that carries the
            // name but is not a known color.
            return Color.FromName(colorText);
        }

        /// <summary>
        /// A call with one string argument resolves to the overload above, not to this one. The
        /// format is read and applied under the lock. A missing key gives a null format, which
        /// makes string.Format throw ArgumentNullException. For example, a stored "{0} of {1}" with
        /// args 2 and 5 gives "2 of 5".
        /// </summary>
        public static string GetString(string key, params object[] args)
        {
            lock (_lock_)
            {
                if (stringsRM == null)
                    stringsRM = new ResourceManager("TRANSLATIONS.Strings", Assembly.GetExecutingAssembly());
                string format = stringsRM.GetString(key);
                return string.Format(format, args);
            }
        }

        /// <summary>
        /// Member names are the resource keys, because the lookup methods pass key.ToString().
        /// Renaming a member, or the resource entry it matches, makes the lookup return null
        /// instead of failing to compile.
        /// </summary>
        public enum configuration
        {
            ACCESS, ACCESS_DESC,
            CONFIG, DIRECTION,
            LEVEL, LEVEL_DESC, LEVEL_FULL, LEVEL_LIMITED, LEVEL_NONE, LOCAL, LOCALREMOTE,
            READONLY, REMOTE
        }
        /// <summary>
        /// Each of these 26 members has a same-named entry read by the resAlarm resource class,
        /// which alarms() loads by the same base name.
        /// </summary>
        public enum alarm
        {
            ALARM_MEMORISING, ALARM_MEMORISING_DESC, ALARM_STATE, ALARM_STATE_MEMORISED,
            DELAY_OFF, DELAY_OFF_DESC, DELAY_ON, DELAY_ON_DESC,
            HYSTERESIS_AMPLITUDE, HYSTERESIS_AMPLITUDE_DESC, HYSTERESIS_TYPE, HYSTERESIS_TYPE_DESC,
            LED_LOGIC, LED_LOGIC_DESC,
            RELAY_LOGIC, RELAY_LOGIC_DESC, RELAY_MEMORISING, RELAY_MEMORISING_DESC, RELAY_STATE,
            THRESHOLD_DESC, THRESHOLD1, THRESHOLD2,
            TRIGGER_MODE, TRIGGER_MODE_DESC, TRIGGER_ONRUPTURE, TRIGGER_ONRUPTURE_DESC
        }
        public enum alternatingInput { INPUTCALIBER, SECONDARY, UNSUPPORTEDINPUTTYPE, UNSUPPORTEDTYPE, USETRANFO_I, USETRANFO_U, }
        public enum caliber { CALIBER, CALIBER_DESC, CURRENT_DESC, POTENTIOMETER, POTENTIOMETER_DESC, OUTPUT_CALIBER, OUTPUT_CALIBER_DESC, RESISTANCE, RESISTANCE_DESC, RTDSENSOR, RTDSENSOR_DESC, THERMOCOUPLE, THERMOCOUPLE_DESC, VOLTAGE_DESC }
        public enum display
        {
            DECIMALS, DECIMALS_DESC,
            DISPLAY_SETTINGS,
            UNIT_CUSTOM, UNIT_CUSTOM_DESC, UNIT_DESC,
        }
        public enum HMI
        {
            AUTOQUITMENUS, AUTOQUITMENUS_DESC,
            COLOR_CHANGEDISABLED, COLOR_GREEN, COLOR_RED,
            CONTRAST, CONTRAST_DESC,
            LINE_BOTTOM_COLOR, LINE_BOTTOM_COLOR_DESC, LINE_BOTTOM_MAINTAIN, LINE_BOTTOM_MAINTAIN_DESC,
            LINE_TOP_COLOR, LINE_TOP_COLOR_DESC, LINE_TOP_COLORCHANGE, LINE_TOP_COLORCHANGE_DESC, LINE_TOP_MAINTAIN, LINE_TOP_MAINTAIN_DESC,
            MAINTAINDISPLAY, MAINTAINDISPLAY_DESC,
            TAG, TAG_DESC,
            VIRTUAL_ALARM, VIRTUAL_ALARM_DESC,
        }
        public enum identity
        {
            ALARMSCOUNT, ANALOGINPUTSCOUNT, ANALOGOUTPUTSCOUNT,
            COMMENT, COMMENT_DESC,
            DESIGNATION,
            DEVICE_ID, DEVICE_ID_DESC,DEVICE_IDENTITY,
            FIRMWARE_INDEX, FIRMWARE_VERSION, FIRMWARE_VERSION_DESC,
            MODEL, MODEL_DESC, PRODUCT_FAMILY, SERIALNUMBER, SERIALNUMBER_DESC
        }
        /// <summary>
        /// Lookups through inputs ignore case, so members that differ only by case, such as
        /// measuredValue and MEASUREDVALUE, resolve to the same resource entry.
        /// </summary>
        public enum input
        {
            CALCULATION, CALCULATION_MIN, CALCULATION_MAX, CALCULATION_OPERATOR, CALCULATION_OPERATOR_DESC, CALCULATION_SCALAR1, CALCULATION_SCALAR1_DESC, CALCULATION_SCALAR2, CALCULATION_SCALAR2_DESC,
            CATEGORYDISPLAYUNIT, CUTOFFENABLED, CUTOFFENABLED_DESC,
            EXTERNALCJC, EXTERNALCJC_DESC,
            FORMATTEDVALUE, FORMATTEDVALUE_ID, FORMATTEDVALUE_CUTOFF, FORMATTEDVALUE_CUTOFF_DESC, FORMATTEDVALUE_FILTER, FORMATTEDVALUE_FILTER_DESC, FORMATTEDVALUE_FUNCTION, FORMATTEDVALUE_FUNCTION_DESC, FORMATTEDVALUE_MAX, FORMATTEDVALUE_MIN_ID, FORMATTEDVALUE_MAX_ID, FORMATTEDVALUE_MIN, FORMATTEDVALUE_OFFSET, FORMATTEDVALUE_OFFSET_DESC,
            FREQUENCY_MAX, FREQUENCY_MAX_DESC, FREQUENCY_MIN, FREQUENCY_MIN_DESC,
            FREQUENCYRANGE, FREQUENCYRANGE_DESC,
            HASTRANSFORMER, HASTRANSFORMER_DESC,
            INPUT, INPUT_ID, INPUT_ID_SEGMENTS,
            MEASUREDVALUE, MEASUREDVALUE_ID,
            MOUNTINGTYPE, MOUNTINGTYPE_DESC,
            PILOTAGE_AUTOABORT, PILOTAGE_AUTOABORT_DESC, PILOTAGE_ENABLED, PILOTAGE_ENABLED_DESC, PILOTAGE_MEMORIZE, PILOTAGE_MEMORIZE_DESC, PILOTAGEVALUE, PILOTAGEVALUE_DESC,
            PLEASE_EDIT_X_VALUE_FIRST, PLEASE_TYPE_BETWEEN_X_AND_Y,
            PROCESSINPUTSEGMENTS, PROCESSINPUTSEGMENTS_DESC,
            PROCESSSEGMENTS,
            RESISTANCEPOINTS, RESISTANCEPOINTS_DESC,
            RESOLUTION, RESOLUTION_DESC,
            SIMULATEDVALUE, SIMULATEDVALUE_DESC, SIMULATION_AUTOABORT, SIMULATION_AUTOABORT_DESC, SIMULATION_MEMORIZE, SIMULATION_MEMORIZE_DESC, SIMULATION_ENABLED, SIMULATION_ENABLED_DESC,
            STRAINGAUGE_SUPPLY, STRAINGAUGE_SUPPLY_DESC,
            TEMPERATUREUNIT, TEMPERATUREUNIT_DESC,
            TYPE, TYPE_DESC,
            AI_DISPLAY, AI_MAX, AI_MEASURED, AI_MIN, FMT_VALUE, FMT_VALUE_MIN, FMT_VALUE_MAX, FORMATTED_VALUE, INP_FVMIN, INP_FVMAX,
            IN_CURRENT, IN_CURRENT_MIN, IN_CURRENT_MAX, IN_INPUT1, MEASURED_VALUE, MEAS_VALUE,
            displayMin, displayMax, inputldName, lDispMesurVal, lInValuemin, lInValuemax, lformattedValue, measuredValue
        }
        public enum miscellaneous
        {
            /// <summary>
            /// Read through diverse(), which loads the resMiscellaneous resources. The lower- and
            /// mixed-case names here need entries spelled exactly the same way, because that lookup
            /// does not ignore case.
            /// </summary>
            MISCELLANEOUS_SETTINGS, NODONGLE, OFFLINE, ONLINE, SETTINGS, ABSOLUTE_TIME, ELAPSED_TIME,
            TIME, REL_TIME, RELTIME, RELATIVE_TIME, MISC_TIME, MISC_TIME_SEC, joutChronoAbs, joutChronoRel, supervision_CSVfield_absTime, supervision_CSVfield_relTime
        }
        public enum modbus
        {
            ADDRESS,ADDRESS_DESC,
            DELAYBEFORERETRY,
            MODBUS_SETTINGS, REMAPPING, RETRIES,
        }
        public enum output
        {
            BOUND_HIGHER, BOUND_HIGHER_DESC, BOUND_LOWER, BOUND_LOWER_DESC,
            CALIBER_HIGHER, CALIBER_HIGHER_DESC, CALIBER_LOWER, CALIBER_LOWER_DESC,
            FALLBACKVALUE, FALLBACKVALUE_DESC,
            LIMITATION, LIMITATION_DESC, LIMITATION_HIGHER, LIMITATION_HIGHER_DESC, LIMITATION_LOWER, LIMITATION_LOWER_DESC,
            OUTPUT, OUTPUT_ID, OUTPUT_ID_MIN_VALUE, OUTPUT_ID_MAX_VALUE, OUTPUT_MIN_VALUE, OUTPUT_MAX_VALUE, OUTPUT_VALUE,
            RETAINVALUEONRUPTURE, RETAINVALUEONRUPTURE_DESC,
            /// <summary>
            /// Read through outputs(), which matches names with case intact, so the mixed-case
            /// members at the end need resource entries with identical spelling.
            /// </summary>
            ANALOG_OUTPUT_ID, AO, OP_OUTPUT, OP_OUTPUT_MIN, OP_OUTPUT_MAX, OUT_OUTPUT_ID, Out, luplTitleoutN, maxVolt, minVolt
        }
        public enum simulate { ABORT_PILOTAGE, ABORT_SIMULATION, MEMORIZE_PILOTAGE, MEMORIZE_SIMULATION, START, STOP }
        public enum table { CATEGORY, CURRENTVALUE, CURRENTVALUE_NA, CURRENTVALUE_NS, DETAILS, PARAMETER }
        public enum tooltip { MATCHBOUNDS_CALIBER_OUTPUT, MATCHBOUNDS_DISPLAY_INPUT }
        public enum upgradeFirmware { CHECKSUMERROR, READY, SELECTDEVICE, SELECTFILE}
        /// <summary>
        /// Read through unitCategorie(), which loads the unitGroup resources rather than resources
        /// named after this enum.
        /// </summary>
        public enum unitCategories { CURVOLT, DEBIT, DISTANCE, DOSAGE, ENERGY, FORCE, MISCELLANEOUS, PRESSURE, RESISTANCE, SPEED, TEMPERATURE, VOLUME, WEIGHT }
    }
}
