/*
 * Button panel device: a DryContact whose constructor only sets its own device type.
 */
using System;
namespace Shared
{
    /// <summary>
    /// 按钮面板
    /// </summary>
    [Serializable]
    public class ButtonPanel : DryContact
    {
        public ButtonPanel()
        {
            Type = DeviceType.ButtonPanel;
        }
    }
}
