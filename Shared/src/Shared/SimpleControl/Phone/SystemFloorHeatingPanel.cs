using System;
using System.Threading.Tasks;
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 面板地暖 信息页面: the floor heating loop of a button panel. Shows the panel it sits on, lets the loop name
    /// be edited (written to the panel as SystemFoolHeat does) and tests the heating with its switch.
    /// </summary>
    public class SystemFloorHeatingPanel : FrameLayout
    {
        public void ShowSystemFloorHeatingPanel(FoolHeatPanel fhPanel, ButtonPanel buttonKey)
        {
            int switchY;
            FrameLayout body = SystemACPanel.ShowPanelLoop(this, fhPanel, buttonKey, out switchY);
            Button btnSwitch = new Button
            {
                X = Application.GetRealWidth(60),
                Y = switchY,
                Width = Application.GetRealWidth(215),
                Height = Application.GetRealHeight(95),
                UnSelectedImagePath = "Fan/FanSwitch.png",
                SelectedImagePath = "Fan/FanSwitchOn.png",
                IsSelected = fhPanel.Status != 0
            };
            body.AddChidren(btnSwitch);
            // Status 0 is off, anything else on; a panel is switched with its key 20, as UserFHPage does.
            btnSwitch.MouseUpEventHandler += (sender, e) =>
            {
                btnSwitch.IsSelected = !btnSwitch.IsSelected;
                fhPanel.Status = (byte)(btnSwitch.IsSelected ? 1 : 0);
                Control.ControlBytesSend(Command.InstructionPanelKey, fhPanel.SubnetID, fhPanel.DeviceID, new byte[] { 20, fhPanel.Status, fhPanel.LoopID }, SendCount.Three);
            };
        }
    }
}
