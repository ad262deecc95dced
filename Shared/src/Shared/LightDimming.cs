/*
 * Dimmable light state whose constructor sets its type and label. Whether dimming is offered is
 * looked up in the user config by the loop id.
 */
using Shared;
using System;
using System.Linq;

namespace Shared
{
    [Serializable]
    public class LightDimming : Common
    {
        public byte CurrentBrightness;
        public byte DelayTimeHeight;
        public byte DelayTimeLow;
        public byte LastOpenBrightness = 100;
        public byte Minimum;
        public byte MaxLevel;
        public byte CustomDelayTimeOpen;
        public byte CustomDelayTimeClose;

        public LightDimming()
        {
            Type = DeviceType.LightDimming;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Lights;
        }
        public bool DimmingFunction
        {
            get
            {
                // Dimming is on unless CommonLoopID is in the config's disabled list. Subclasses
                // that override CommonLoopID change which key is checked here.
                return !UserConfig.Instance.UnEnableDimmingLight.Contains(CommonLoopID);
            }
        }

    }
}
