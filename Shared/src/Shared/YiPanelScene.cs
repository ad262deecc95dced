/*
 * Holds one scene: a name, a Type preset to Scene, a few byte identifiers and the YiPanelCommon
 * devices it groups in scenedevicelist.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    public class YiPanelScene
    {
        public YiPanelScene() { }
        public DeviceType Type = DeviceType.Scene;
        public string Name;

        public byte Channelnumber;
        public byte LargeClass;
        public byte sub;
        public byte IconIndex;
        public List<YiPanelCommon> scenedevicelist = new List<YiPanelCommon>();
    }
}
