
/*
 * Narrows the inherited alarm relay to three triggers and one hysteresis type, returning fixed
 * arrays from the overridden properties and a default trigger mode of 1; everything else comes
 * from the base class.
 */
namespace DrareNo.SETLINE2.Devices
{
    public class ZENRETIX_ULCOS_600_AR : ZENRETIX_AlarmRelay
    {
        #region Members

        /// <summary>
        /// AvailableTriggers returns this same array instance, so every caller shares it.
        /// </summary>
        public readonly ZENRETIX_AlarmRelay.Triggers[] SupportedTriggers = new ZENRETIX_AlarmRelay.Triggers[] { ZENRETIX_AlarmRelay.Triggers.T1, ZENRETIX_AlarmRelay.Triggers.T2, ZENRETIX_AlarmRelay.Triggers.T3 };
        public readonly ZENRETIX_AlarmRelay.HysteresisTypes[] SupportedHysteresisTypes = new ZENRETIX_AlarmRelay.HysteresisTypes[] { ZENRETIX_AlarmRelay.HysteresisTypes.Simple };


        #endregion

        #region Constructor

        public ZENRETIX_ULCOS_600_AR(ZENRETIX_ModbusBasedDevice parent, int id)
            :
            base(parent, id)
        {

        }

        #endregion

        #region Properties

        public override ZENRETIX_AlarmRelay.HysteresisTypes[] AvailableHysteresisTypes
        {
            get { return SupportedHysteresisTypes; }
        }

        /// <summary>
        /// Only forwards to the base handling, adding no device-specific step.
        /// </summary>
        protected override void CaliberChanged()
        {
            base.CaliberChanged();
        }

        public override ZENRETIX_AlarmRelay.Triggers[] AvailableTriggers
        {
            get { return SupportedTriggers; }
        }

        /// <summary>
        /// A fixed value; the base class decides how it is applied.
        /// </summary>
        protected override decimal DefaultTriggerMode
        {
            get
            {
                return 1;
            }
        }
        #endregion
    }
}
