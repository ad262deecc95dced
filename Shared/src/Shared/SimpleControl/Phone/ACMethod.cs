/*
 * Converts air-conditioner state between raw device bytes, on-screen buttons and outgoing control
 * frames. Three display methods take a status array, a fan-speed byte or a mode byte and set a
 * button's icon path, text ID or temperature text. UpdataACModeTemperature also copies the chosen
 * mode's stored setpoint into the AC object's SetTemperature, and ControlAC later sends that
 * value. ControlAC picks a frame layout from the AC's Type: panels get separate
 * InstructionPanelKey commands, and the other listed types get one SetACMode frame carrying the
 * whole state. The class keeps no state of its own, and all data lives in the AC object or arrays
 * passed in.
 */
using System;
using EZMonitor;
using Shared;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 空调的静态方法
    /// </summary>
    public class ACMethod
    {
        /// <summary>
        /// Reads the setpoint from index 11 of the status array and the temperature unit from index
        /// 1, so setBytes needs at least 12 bytes. Example: setBytes[11] = 26 gives the text "26°".
        /// The raw setpoint byte is returned unchanged for the caller.
        /// </summary>
        public byte SetACTemperatureText(byte[] setBytes, Button btnSetTemperature)
        {
            var temperature = setBytes[11];
            btnSetTemperature.Text = temperature.ToString() + "°";
            if (setBytes[1] == (int)TemperatureModeType.Fahrenheit)
            {
                btnSetTemperature.Text = btnSetTemperature.Text.Replace('C', 'F');
            }
            return temperature;
        }

        /// <summary>
        /// 更新空调风速
        /// </summary>
        /// <param name="windByte"></param>
        /// <param name="btn"></param>
        /// <param name="btn2"></param>
        public void UpdataACHostWindIcon(byte windByte, Button btn = null, Button btn2 = null)
        {
            // The byte is compared against FanSpeedType values cast to int. A value that matches
            // none of the four cases leaves both buttons as they were. btn gets only the icon and
            // btn2 only the text ID, and either may be null so a caller can update just one.
            switch (windByte)
            {
                case ((int)FanSpeedType.Auto):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACAuto.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.Auto;
                    }
                    break;
                case ((int)FanSpeedType.Low):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACLowWind.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.Low;
                    }
                    break;
                case ((int)FanSpeedType.Mute):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACStroke.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.Stroke;
                    }
                    break;
                case ((int)FanSpeedType.High):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACHighWind.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.High;
                    }
                    break;
            }
        }

        /// <summary>
        /// 更新空调模式
        /// </summary>
        /// <param name="modeByte"></param>
        /// <param name="btn"></param>
        /// <param name="btn2"></param>
        public void UpdataACHostModeIcon(byte modeByte, Button btn = null, Button btn2 = null)
        {
            // Works like the fan-speed method, here over five ACMode values. Any other byte
            // changes nothing.
            switch (modeByte)
            {
                case ((int)ACMode.Refrigeration):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.Cool;
                    }
                    break;
                case ((int)ACMode.Heating):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACHeating.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.Heating;
                    }
                    break;
                // Ventilation is drawn with the ACModeAuto image. Automatic, in the next case,
                // reuses the same ACAuto image that the fan-speed Auto case uses.
                case ((int)ACMode.Ventilation):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACModeAuto.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.Ventila;
                    }
                    break;
                case ((int)ACMode.Automatic):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACAuto.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.Auto;
                    }
                    break;
                case ((int)ACMode.Dehumidify):
                    if (btn != null)
                    {
                        btn.UnSelectedImagePath = "AC/ACDehumidification.png";
                    }
                    if (btn2 != null)
                    {
                        btn2.TextID = MyInternationalizationString.Dehumidify;
                    }
                    break;
            }
        }

        /// <summary>
        /// Changes ac.SetTemperature as a side effect, before rendering it. Each mode takes its own
        /// stored setpoint. A mode byte outside the five cases keeps the current SetTemperature.
        /// </summary>
        public void UpdataACModeTemperature(AC ac, byte modeByte, Button btn,bool showTempType = true)
        {
            switch (modeByte)
            {
                case ((byte)ACMode.Refrigeration):
                    ac.SetTemperature = ac.CoolTemperature;
                    break;
                case ((byte)ACMode.Heating):
                    ac.SetTemperature = ac.HeatTemperature;
                    break;
                // Ventilation has no setpoint of its own and shares CoolTemperature with
                // Refrigeration.
                case ((byte)ACMode.Ventilation):
                    ac.SetTemperature = ac.CoolTemperature;
                    break;
                case ((byte)ACMode.Automatic):
                    ac.SetTemperature = ac.AutoTemperature;
                    break;
                case ((byte)ACMode.Dehumidify):
                    ac.SetTemperature = ac.ChuShiTemperature;
                    break;
            }
            // With showTempType false the text is just the value plus "°". Otherwise it is
            // overwritten with a unit suffix. Any TemperatureMode other than Celsius gets "°F".
            // Example: mode Heating, HeatTemperature 22, Celsius gives "22°C".
            btn.Text = ac.SetTemperature.ToString() + "°";
            if (showTempType)
            {
                if (ac.TemperatureMode == ((int)TemperatureModeType.Celsius))
                {
                    btn.Text = ac.SetTemperature.ToString() + "°C";
                }
                else
                {
                    btn.Text = ac.SetTemperature.ToString() + "°F";
                }
            }
        }

        /// <summary>
        /// Only ACPanel, ACDevice, HVAC, ACInfrared and LongXiAC are handled. Any other Type falls
        /// through every branch and sends nothing. All frames go to ac.SubnetID and ac.DeviceID
        /// with SendCount.Three.
        /// </summary>
        public void ControlAC(AC ac ,bool onlyPower = false)
        {
            if (ac.Type == DeviceType.ACPanel)
            {
                // With onlyPower false, three frames go before the power frame, in this order:
                // setpoint, mode, fan speed. Each panel frame is three bytes: a leading key byte,
                // a value and LoopID.
                if(!onlyPower)
                {
                // Starts at 4, so a SetMode outside the five cases sends the same first byte as
                // Refrigeration.
                byte setSetMode = 4;
                // Maps ac.SetMode to the first byte of the setpoint frame. Example: Heating gives
                // 7, so the frame is {7, SetTemperature, LoopID}. The mode frame itself still
                // carries the raw SetMode.
                switch (ac.SetMode)
                {
                    case ((int)ACMode.Refrigeration)://制冷
                        setSetMode = 4;
                        break;
                    case ((int)ACMode.Heating):
                        setSetMode = 7;
                        break;
                    case ((int)ACMode.Ventilation):
                        setSetMode = 2;
                        break;
                    case ((int)ACMode.Automatic):
                        setSetMode = 8;
                        break;
                    case ((int)ACMode.Dehumidify):
                        setSetMode = 19;
                        break;
                }
                //根据模式控制室温
                Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[] { setSetMode, ac.SetTemperature, ac.LoopID }, SendCount.Three);
                //控制模式
                Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[] { 6, ac.SetMode, ac.LoopID }, SendCount.Three);
                //控制风速
                Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[] { 5, ac.SetFanSpeed, ac.LoopID }, SendCount.Three);
                }
                //控制开关
                Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte[] { 3, ac.Power, ac.LoopID }, SendCount.Three);
                // Returning here keeps panels out of the SetACMode branches. When onlyPower is
                // true, the power frame is the only one sent.
                return;
            }
            else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.HVAC || ac.Type == DeviceType.ACInfrared)
            {
                // A 13-byte frame. It starts with LoopID, then carries the full state in this
                // fixed order, with ShaoFanMode last. The device receives the full snapshot
                // whichever field changed.
                Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[] { ac.LoopID,
                                                                                       ac.TemperatureMode ,
                                                                                       ac.IndoorTemperature,
                                                                                       ac.CoolTemperature,
                                                                                       ac.HeatTemperature,
                                                                                       ac.AutoTemperature,
                                                                                       ac.ChuShiTemperature,
                                                                                       ac.RealModeAndFanSpeed,
                                                                                       ac.Power ,
                                                                                       ac.SetMode,
                                                                                       ac.SetFanSpeed,
                                                                                       ac.SetTemperature,
                                                                                       ac.ShaoFanMode //扫风
                                                                                       }, SendCount.Three);
            }
            else if(ac.Type == DeviceType.LongXiAC)
            {                      

                // `ac` is cast to LongXiAC, which the Type check above is relied on to allow.
                // LongXiDeviceType 1 or 2 gets a 23-byte frame. Its first 12 bytes match the
                // generic frame, followed by Wave, the constant bytes 0xab and 0xcd,
                // ElectricHeating, Antifreeze and six zero bytes.
                if((ac as LongXiAC).LongXiDeviceType == 1 || (ac as LongXiAC).LongXiDeviceType == 2)
                {
                    Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[] { ac.LoopID,
                                                                                       ac.TemperatureMode ,
                                                                                       ac.IndoorTemperature,
                                                                                       ac.CoolTemperature,
                                                                                       ac.HeatTemperature,
                                                                                       ac.AutoTemperature,
                                                                                       ac.ChuShiTemperature,
                                                                                       ac.RealModeAndFanSpeed,
                                                                                       ac.Power ,
                                                                                       ac.SetMode,
                                                                                       ac.SetFanSpeed,
                                                                                       ac.SetTemperature,
                                                                                       ((LongXiAC)ac).Wave, //信号
                                                                                       0xab,
                                                                                       0xcd, 
                                                                                       ((LongXiAC)ac).ElectricHeating, //电热
                                                                                       ((LongXiAC)ac).Antifreeze, //防冻
                                                                                       0,
                                                                                       0,
                                                                                       0,
                                                                                       0,
                                                                                       0,
                                                                                       0
                                                                                       }, SendCount.Three);
                }
                else
                {
                    // Every other LongXiDeviceType gets the 13-byte layout, with 0 in the last
                    // position where other types send ShaoFanMode.
                    Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID, new byte[] { ac.LoopID,
                                                                                       ac.TemperatureMode ,
                                                                                       ac.IndoorTemperature,
                                                                                       ac.CoolTemperature,
                                                                                       ac.HeatTemperature,
                                                                                       ac.AutoTemperature,
                                                                                       ac.ChuShiTemperature,
                                                                                       ac.RealModeAndFanSpeed,
                                                                                       ac.Power ,
                                                                                       ac.SetMode,
                                                                                       ac.SetFanSpeed,
                                                                                       ac.SetTemperature,
                                                                                       0
                                                                                       }, SendCount.Three);
                }
            }
        }
    }
}
