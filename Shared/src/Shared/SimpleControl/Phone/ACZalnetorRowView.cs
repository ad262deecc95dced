/*
 * Builds one list row for an AC loop: a name, a power switch, and indoor temperature and humidity
 * readings, placed at the same positions as the top block of the detail page. The constructor
 * fills the controls from the loop once and wires the switch to change the loop's Power and send
 * its bytes with a SetACMode command directly, without going through the detail page. UpdateButton
 * lets a caller repaint the row later from the loop. A handler passed in is attached to both the
 * row and the name, and the row is tagged with the loop's CommonLoopID.
 */
using System;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
	/// 列表查看页面，带有开关
	/// </summary>
    public class ACZalnetorRowView : FrameLayout
    {
        /// <summary>
        /// Public so a caller holding the row can reach its controls; UpdateButton rewrites all of
        /// them.
        /// </summary>
        public Button btnName;
        public Button tempSiwtch;
        public Button btnIndoorTempValues;
        public Button btnIndoorHumidityValues;

        public Button btnTempIcon;
        public Button btnHumidityIcon;

        uint MLTextColor = 0xffEB5C19;

        string TempTypeString = "°C";
        string HumidityTypeString = "%";

        /// <summary>
        /// The whole body sits in a try with an empty catch, so a failure leaves the row holding
        /// only the controls added before it.
        /// </summary>
        public ACZalnetorRowView(ACZalnetorLoop mACZalnetorLoop, EventHandler<MouseEventArgs> openACZalnetorDevicePage = null)
        {
            try
            {
                Tag = mACZalnetorLoop.CommonLoopID;



                //名称
                btnName = new Button
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(26),
                    TextAlignment = TextAlignment.Left,
                    Y = Application.GetRealWidth(32),
                    X = Application.GetRealWidth(34),
                    TextColor = SkinStyle.Current.TextColor1,
                    TextSize = 14,
                    Tag = "Name",
                };
                AddChidren(btnName);
                btnName.Text = mACZalnetorLoop.Name;


                //开关
                tempSiwtch = new Button
                {
                    Width = Application.GetMinRealAverage(90),
                    Height = Application.GetMinRealAverage(53),
                    X = Application.GetRealWidth(518),
                    Y = Application.GetRealHeight(18),
                    UnSelectedImagePath = "Item/SwitchClose.png",
                    SelectedImagePath = "Item/SwitchOpen.png",
                    Tag = "Switch",
                };
                AddChidren(tempSiwtch);
                // Any Power above 0 shows the switch as on.
                if (0 < mACZalnetorLoop.Power)
                {
                    tempSiwtch.IsSelected = true;
                }



                btnTempIcon = new Button
                {
                    X = Application.GetRealWidth(23),
                    Y = Application.GetRealHeight(86),
                    Width = Application.GetMinRealAverage(44), Height = Application.GetMinRealAverage(44),
                    UnSelectedImagePath = "ACZalnetor/ACTempG.png",
                    SelectedImagePath = "ACZalnetor/ACTemp.png",
                };
                AddChidren(btnTempIcon);

                btnIndoorTempValues = new Button
                {
                    X = Application.GetRealWidth(78),
                    Width = Application.GetRealWidth(120),
                    Height = Application.GetMinRealAverage(36),
                    Y = Application.GetRealHeight(90),
                    TextColor = MLTextColor,
                    TextAlignment = TextAlignment.Left,
                    TextSize = 18,
                    Tag = "Temp",
                };
                AddChidren(btnIndoorTempValues);

                btnHumidityIcon = new Button
                {
                    X = Application.GetRealWidth(203),
                    Y = Application.GetRealHeight(86),
                    Width = Application.GetMinRealAverage(44), Height = Application.GetMinRealAverage(44),
                    UnSelectedImagePath = "ACZalnetor/ACHumidityG.png",
                    SelectedImagePath = "ACZalnetor/ACHumidity.png",
                };
                AddChidren(btnHumidityIcon);

                btnIndoorHumidityValues = new Button
                {
                    X = Application.GetRealWidth(258),
                    Width = Application.GetRealWidth(120),
                    Height = Application.GetMinRealAverage(36),
                    Y = Application.GetRealHeight(90),
                    TextColor = MLTextColor,
                    TextAlignment = TextAlignment.Left,
                    TextSize = 18,
                    Tag = "Humidity",
                };
                AddChidren(btnIndoorHumidityValues);

                // Attached to the row and separately to the name button, so a release on either
                // one calls the handler.
                MouseUpEventHandler += openACZalnetorDevicePage;
                btnName.MouseUpEventHandler += openACZalnetorDevicePage;



                string TempTypeString = "°C";
                // A reading of 0 or less shows "--", so 0 gives "--°C" and 25 gives "25°C".
                if (mACZalnetorLoop.IndoorTemperature <= 0)
                {
                    btnIndoorTempValues.Text = "--" + TempTypeString;
                }
                else
                {
                    btnIndoorTempValues.Text = mACZalnetorLoop.IndoorTemperature.ToString() + TempTypeString;
                }

                if (mACZalnetorLoop.IndoorHumidity <= 0)
                {
                    btnIndoorHumidityValues.Text = "--" + HumidityTypeString;
                }
                else
                {
                    btnIndoorHumidityValues.Text = mACZalnetorLoop.IndoorHumidity.ToString() + HumidityTypeString;
                }

                // When the loop is off, the icons show their unselected image and both values are
                // hidden.
                if (mACZalnetorLoop.Power > 0)
                {
                    btnTempIcon.IsSelected = true;
                    btnHumidityIcon.IsSelected = true;
                    btnIndoorHumidityValues.Visible = true;
                    btnIndoorTempValues.Visible = true;
                }
                else
                {
                    btnTempIcon.IsSelected = false;
                    btnHumidityIcon.IsSelected = false;
                    btnIndoorHumidityValues.Visible = false;
                    btnIndoorTempValues.Visible = false;
                }



                // A 1-high line drawn in LineColor as the row's separator.
                Button HotelineButton = new Button
                {
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.LineColor,
                };
                AddChidren(HotelineButton);



                // Flips the switch and stores Power as 1 or 0. It then updates the icons and
                // values in place and sends the whole loop state with SetACMode. Any error is
                // swallowed, which can leave the display changed without a send.
                tempSiwtch.MouseUpEventHandler += (sender3, e3) =>
                {
                    try
                    {
                        tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                        mACZalnetorLoop.Power = tempSiwtch.IsSelected ? (byte)1 : (byte)0;

                        if (mACZalnetorLoop.Power > 0)
                        {
                            btnTempIcon.IsSelected = true;
                            btnHumidityIcon.IsSelected = true;
                            btnIndoorHumidityValues.Visible = true;
                            btnIndoorTempValues.Visible = true;
                        }
                        else
                        {
                            btnTempIcon.IsSelected = false;
                            btnHumidityIcon.IsSelected = false;
                            btnIndoorHumidityValues.Visible = false;
                            btnIndoorTempValues.Visible = false;
                        }

                        Control.ControlBytesSend(Command.SetACMode, mACZalnetorLoop.SubnetID, mACZalnetorLoop.DeviceID, mACZalnetorLoop.GetACSendBytes(), SendCount.Three);

                    }
                    catch { }
                };
            }
            catch { }
        }

        /// <summary>
        /// Reads Power, temperature and humidity from the loop again and applies the constructor's
        /// display rules, with the switch on for any Power above 0.
        /// </summary>
        public void UpdateButton(ACZalnetorLoop ac)
        {
            if (0 < ac.Power)
            {
                tempSiwtch.IsSelected = true;
            }
            else
            {
                tempSiwtch.IsSelected = false;
            }

            //室内温度
            
            if (ac.IndoorTemperature <= 0)
            {
                btnIndoorTempValues.Text = "--" + TempTypeString;
            }
            else
            {
                btnIndoorTempValues.Text = ac.IndoorTemperature.ToString() + TempTypeString;
            }

            if (ac.IndoorHumidity <= 0)
            {
                btnIndoorHumidityValues.Text = "--" + HumidityTypeString;
            }
            else
            {
                btnIndoorHumidityValues.Text = ac.IndoorHumidity.ToString() + HumidityTypeString;
            }

            if (ac.Power > 0)
            {
                btnTempIcon.IsSelected = true;
                btnHumidityIcon.IsSelected = true;
                btnIndoorHumidityValues.Visible = true;
                btnIndoorTempValues.Visible = true;
            }
            else
            {
                btnTempIcon.IsSelected = false;
                btnHumidityIcon.IsSelected = false;
                btnIndoorHumidityValues.Visible = false;
                btnIndoorTempValues.Visible = false;
            }
        }
    }
}
