/*
 * Provides localized strings as static properties, each returning the text stored under its own
 * name in an embedded resource table. The ResourceManager getter builds the manager once, caches
 * it in resourceMan and hands it to every property. resourceCulture is shared by the whole class
 * and is null unless Culture is set; it picks the language of each lookup. No text is kept between
 * reads: every property read goes back to the manager, so a change to Culture shows up on the next
 * read. Many keys have a _DESC partner, and the _MIN, _MAX and _ID variants are independent
 * entries.
 */
namespace TRANSLATIONS.Resources.input {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resInput {
        
        /// <summary>
        /// Holds the one manager for this class once it is created. The getter below is the only
        /// place that assigns it, and it is never cleared.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture used by every GetString call in this class. When null, the calling thread's
        /// CurrentUICulture is used instead, so two threads with different UI cultures can get
        /// different text from the same property.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Does no work; every member is static, so nothing needs an instance.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resInput() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Creates the manager only while the cached reference is still null. The base name
                // combines namespace and class name and must match the embedded .resources name,
                // or the first lookup throws MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TRANSLATIONS.Resources.input.resInput", typeof(resInput).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// CALCULATION and its _MAX, _MIN, _OPERATOR and _SCALAR variants are all separate keys.
        /// Each getter looks up only its own name, so a missing variant returns null while the
        /// others still resolve.
        /// </summary>
        internal static string CALCULATION {
            get {
                return ResourceManager.GetString("CALCULATION", resourceCulture);
            }
        }
        
        internal static string CALCULATION_MAX {
            get {
                return ResourceManager.GetString("CALCULATION_MAX", resourceCulture);
            }
        }
        
        internal static string CALCULATION_MIN {
            get {
                return ResourceManager.GetString("CALCULATION_MIN", resourceCulture);
            }
        }
        
        internal static string CALCULATION_OPERATOR {
            get {
                return ResourceManager.GetString("CALCULATION_OPERATOR", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _DESC keys are looked up by their own exact, case-sensitive name; they are not
        /// derived from the key without the suffix.
        /// </summary>
        internal static string CALCULATION_OPERATOR_DESC {
            get {
                return ResourceManager.GetString("CALCULATION_OPERATOR_DESC", resourceCulture);
            }
        }
        
        internal static string CALCULATION_SCALAR1 {
            get {
                return ResourceManager.GetString("CALCULATION_SCALAR1", resourceCulture);
            }
        }
        
        internal static string CALCULATION_SCALAR1_DESC {
            get {
                return ResourceManager.GetString("CALCULATION_SCALAR1_DESC", resourceCulture);
            }
        }
        
        internal static string CALCULATION_SCALAR2 {
            get {
                return ResourceManager.GetString("CALCULATION_SCALAR2", resourceCulture);
            }
        }
        
        internal static string CALCULATION_SCALAR2_DESC {
            get {
                return ResourceManager.GetString("CALCULATION_SCALAR2_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// CATEGORYDISPLAYUNIT has no _DESC partner in this class.
        /// </summary>
        internal static string CATEGORYDISPLAYUNIT {
            get {
                return ResourceManager.GetString("CATEGORYDISPLAYUNIT", resourceCulture);
            }
        }
        
        internal static string CUTOFFENABLED {
            get {
                return ResourceManager.GetString("CUTOFFENABLED", resourceCulture);
            }
        }
        
        internal static string CUTOFFENABLED_DESC {
            get {
                return ResourceManager.GetString("CUTOFFENABLED_DESC", resourceCulture);
            }
        }
        
        internal static string EXTERNALCJC {
            get {
                return ResourceManager.GetString("EXTERNALCJC", resourceCulture);
            }
        }
        
        internal static string EXTERNALCJC_DESC {
            get {
                return ResourceManager.GetString("EXTERNALCJC_DESC", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_CUTOFF {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_CUTOFF", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_CUTOFF_DESC {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_CUTOFF_DESC", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_FILTER {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_FILTER", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_FILTER_DESC {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_FILTER_DESC", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_FUNCTION {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_FUNCTION", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_FUNCTION_DESC {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_FUNCTION_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// FORMATTEDVALUE_ID, FORMATTEDVALUE_MAX_ID and FORMATTEDVALUE_MIN_ID are plain text
        /// entries like the others. Their values are whatever the resources hold and are not parsed
        /// or checked here.
        /// </summary>
        internal static string FORMATTEDVALUE_ID {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_ID", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_MAX {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_MAX", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_MAX_ID {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_MAX_ID", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_MIN {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_MIN", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_MIN_ID {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_MIN_ID", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_OFFSET {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_OFFSET", resourceCulture);
            }
        }
        
        internal static string FORMATTEDVALUE_OFFSET_DESC {
            get {
                return ResourceManager.GetString("FORMATTEDVALUE_OFFSET_DESC", resourceCulture);
            }
        }
        
        internal static string FREQUENCY_MAX {
            get {
                return ResourceManager.GetString("FREQUENCY_MAX", resourceCulture);
            }
        }
        
        internal static string FREQUENCY_MAX_DESC {
            get {
                return ResourceManager.GetString("FREQUENCY_MAX_DESC", resourceCulture);
            }
        }
        
        internal static string FREQUENCY_MIN {
            get {
                return ResourceManager.GetString("FREQUENCY_MIN", resourceCulture);
            }
        }
        
        internal static string FREQUENCY_MIN_DESC {
            get {
                return ResourceManager.GetString("FREQUENCY_MIN_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// FREQUENCYRANGE is its own entry and is not built from FREQUENCY_MIN and FREQUENCY_MAX,
        /// so changing one text leaves the others as they are.
        /// </summary>
        internal static string FREQUENCYRANGE {
            get {
                return ResourceManager.GetString("FREQUENCYRANGE", resourceCulture);
            }
        }
        
        internal static string FREQUENCYRANGE_DESC {
            get {
                return ResourceManager.GetString("FREQUENCYRANGE_DESC", resourceCulture);
            }
        }
        
        internal static string HASTRANSFORMER {
            get {
                return ResourceManager.GetString("HASTRANSFORMER", resourceCulture);
            }
        }
        
        internal static string HASTRANSFORMER_DESC {
            get {
                return ResourceManager.GetString("HASTRANSFORMER_DESC", resourceCulture);
            }
        }
        
        internal static string INPUT {
            get {
                return ResourceManager.GetString("INPUT", resourceCulture);
            }
        }
        
        /// <summary>
        /// None of INPUT, INPUT_ID, INPUT_ID_SEGMENTS, MEASUREDVALUE and MEASUREDVALUE_ID has a
        /// _DESC partner.
        /// </summary>
        internal static string INPUT_ID {
            get {
                return ResourceManager.GetString("INPUT_ID", resourceCulture);
            }
        }
        
        internal static string INPUT_ID_SEGMENTS {
            get {
                return ResourceManager.GetString("INPUT_ID_SEGMENTS", resourceCulture);
            }
        }
        
        internal static string MEASUREDVALUE {
            get {
                return ResourceManager.GetString("MEASUREDVALUE", resourceCulture);
            }
        }
        
        internal static string MEASUREDVALUE_ID {
            get {
                return ResourceManager.GetString("MEASUREDVALUE_ID", resourceCulture);
            }
        }
        
        internal static string MOUNTINGTYPE {
            get {
                return ResourceManager.GetString("MOUNTINGTYPE", resourceCulture);
            }
        }
        
        internal static string MOUNTINGTYPE_DESC {
            get {
                return ResourceManager.GetString("MOUNTINGTYPE_DESC", resourceCulture);
            }
        }
        
        internal static string PILOTAGE_AUTOABORT {
            get {
                return ResourceManager.GetString("PILOTAGE_AUTOABORT", resourceCulture);
            }
        }
        
        internal static string PILOTAGE_AUTOABORT_DESC {
            get {
                return ResourceManager.GetString("PILOTAGE_AUTOABORT_DESC", resourceCulture);
            }
        }
        
        internal static string PILOTAGE_ENABLED {
            get {
                return ResourceManager.GetString("PILOTAGE_ENABLED", resourceCulture);
            }
        }
        
        internal static string PILOTAGE_ENABLED_DESC {
            get {
                return ResourceManager.GetString("PILOTAGE_ENABLED_DESC", resourceCulture);
            }
        }
        
        internal static string PILOTAGE_MEMORIZE {
            get {
                return ResourceManager.GetString("PILOTAGE_MEMORIZE", resourceCulture);
            }
        }
        
        internal static string PILOTAGE_MEMORIZE_DESC {
            get {
                return ResourceManager.GetString("PILOTAGE_MEMORIZE_DESC", resourceCulture);
            }
        }
        
        internal static string PILOTAGEVALUE {
            get {
                return ResourceManager.GetString("PILOTAGEVALUE", resourceCulture);
            }
        }
        
        internal static string PILOTAGEVALUE_DESC {
            get {
                return ResourceManager.GetString("PILOTAGEVALUE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the stored text unchanged; any placeholder in it is not filled in here, so
        /// substitution is left to the caller.
        /// </summary>
        internal static string PLEASE_EDIT_X_VALUE_FIRST {
            get {
                return ResourceManager.GetString("PLEASE_EDIT_X_VALUE_FIRST", resourceCulture);
            }
        }
        
        /// <summary>
        /// Takes no arguments and applies no formatting, so the returned text still holds whatever
        /// markers the resource contains.
        /// </summary>
        internal static string PLEASE_TYPE_BETWEEN_X_AND_Y {
            get {
                return ResourceManager.GetString("PLEASE_TYPE_BETWEEN_X_AND_Y", resourceCulture);
            }
        }
        
        internal static string POWER {
            get {
                return ResourceManager.GetString("POWER", resourceCulture);
            }
        }
        
        /// <summary>
        /// POWER and its _AVG, _MAX and _MIN variants have no _DESC partners, unlike FREQUENCY_MIN
        /// and FREQUENCY_MAX above.
        /// </summary>
        internal static string POWER_AVG {
            get {
                return ResourceManager.GetString("POWER_AVG", resourceCulture);
            }
        }
        
        internal static string POWER_MAX {
            get {
                return ResourceManager.GetString("POWER_MAX", resourceCulture);
            }
        }
        
        internal static string POWER_MIN {
            get {
                return ResourceManager.GetString("POWER_MIN", resourceCulture);
            }
        }
        
        internal static string PROCESSINPUTSEGMENTS {
            get {
                return ResourceManager.GetString("PROCESSINPUTSEGMENTS", resourceCulture);
            }
        }
        
        internal static string PROCESSINPUTSEGMENTS_DESC {
            get {
                return ResourceManager.GetString("PROCESSINPUTSEGMENTS_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// PROCESSSEGMENTS has no _DESC partner, while PROCESSINPUTSEGMENTS above does. The two are
        /// unrelated lookups.
        /// </summary>
        internal static string PROCESSSEGMENTS {
            get {
                return ResourceManager.GetString("PROCESSSEGMENTS", resourceCulture);
            }
        }
        
        internal static string RESISTANCEPOINTS {
            get {
                return ResourceManager.GetString("RESISTANCEPOINTS", resourceCulture);
            }
        }
        
        internal static string RESISTANCEPOINTS_DESC {
            get {
                return ResourceManager.GetString("RESISTANCEPOINTS_DESC", resourceCulture);
            }
        }
        
        internal static string RESOLUTION {
            get {
                return ResourceManager.GetString("RESOLUTION", resourceCulture);
            }
        }
        
        internal static string RESOLUTION_DESC {
            get {
                return ResourceManager.GetString("RESOLUTION_DESC", resourceCulture);
            }
        }
        
        internal static string SIMULATEDVALUE {
            get {
                return ResourceManager.GetString("SIMULATEDVALUE", resourceCulture);
            }
        }
        
        internal static string SIMULATEDVALUE_DESC {
            get {
                return ResourceManager.GetString("SIMULATEDVALUE_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// The SIMULATION_ keys follow the same naming as the PILOTAGE_ keys (AUTOABORT, ENABLED,
        /// MEMORIZE, each with _DESC), but the two sets are stored and translated independently.
        /// </summary>
        internal static string SIMULATION_AUTOABORT {
            get {
                return ResourceManager.GetString("SIMULATION_AUTOABORT", resourceCulture);
            }
        }
        
        internal static string SIMULATION_AUTOABORT_DESC {
            get {
                return ResourceManager.GetString("SIMULATION_AUTOABORT_DESC", resourceCulture);
            }
        }
        
        internal static string SIMULATION_ENABLED {
            get {
                return ResourceManager.GetString("SIMULATION_ENABLED", resourceCulture);
            }
        }
        
        internal static string SIMULATION_ENABLED_DESC {
            get {
                return ResourceManager.GetString("SIMULATION_ENABLED_DESC", resourceCulture);
            }
        }
        
        internal static string SIMULATION_MEMORIZE {
            get {
                return ResourceManager.GetString("SIMULATION_MEMORIZE", resourceCulture);
            }
        }
        
        internal static string SIMULATION_MEMORIZE_DESC {
            get {
                return ResourceManager.GetString("SIMULATION_MEMORIZE_DESC", resourceCulture);
            }
        }
        
        internal static string STRAINGAUGE_SUPPLY {
            get {
                return ResourceManager.GetString("STRAINGAUGE_SUPPLY", resourceCulture);
            }
        }
        
        internal static string STRAINGAUGE_SUPPLY_DESC {
            get {
                return ResourceManager.GetString("STRAINGAUGE_SUPPLY_DESC", resourceCulture);
            }
        }
        
        internal static string TEMPERATUREUNIT {
            get {
                return ResourceManager.GetString("TEMPERATUREUNIT", resourceCulture);
            }
        }
        
        internal static string TEMPERATUREUNIT_DESC {
            get {
                return ResourceManager.GetString("TEMPERATUREUNIT_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the entry stored under this name is not a string, GetString throws
        /// InvalidOperationException rather than returning null.
        /// </summary>
        internal static string TYPE {
            get {
                return ResourceManager.GetString("TYPE", resourceCulture);
            }
        }
        
        /// <summary>
        /// A new string needs a getter added here with the identical key text, plus an entry in the
        /// neutral .resx so the fallback chain ends with a value instead of null.
        /// </summary>
        internal static string TYPE_DESC {
            get {
                return ResourceManager.GetString("TYPE_DESC", resourceCulture);
            }
        }
    }
}
