/*
 * Music panel device with a one-byte Status, typed by its constructor.
 */
using System;
namespace Shared
{
    [Serializable]
    public class MusicPanel : Common
    {
        public byte Status;
        public MusicPanel()
        {
            Type = DeviceType.MusicPanel;
        }
    }
}
