/*
 * Sets up a gateway for remote control with a single button. Two binary commands are sent to the
 * gateway in sequence. ShowView stores the gateway and builds the page, and the button starts
 * RemoteSettingWithHDLMQTT on a worker task. That method first sends the model payload and then,
 * only if the first reply succeeded, the admin payload. Each reply is checked by
 * CheckIsSuccessfulWithBytes, which shows its own alert for no reply or a failed reply.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using EZMonitor;
using Newtonsoft.Json;
using SmartHome;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class SystemMqttGatewaySetting : FrameLayout
    {


        /// <summary>
        /// Payload type codes for the first byte of the model command; SetGateWayModelInfo writes
        /// TYPERenvetoMQTT.
        /// </summary>
        static byte TYPEStandardMQTT = 5;
        static byte TYPERenvetoMQTT = 4;


        /// <summary>
        /// The gateway chosen in ShowView; its MAC, subnet and device IDs are used to address both
        /// commands.
        /// </summary>
        Common gatewayDeicve;

        public SystemMqttGatewaySetting()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        public override void RemoveFromParent()
        {

            base.RemoveFromParent();
        }


        public void ShowView(Common GatewayCommon)
        {
            gatewayDeicve = GatewayCommon;

            FrameLayout mFrameLayout;
            FrameLayout mTopFrameLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90)
            };
            AddChidren(mTopFrameLayout);

            mTopFrameLayout.AddChidren(new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = GatewayCommon.Name,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            });

            mTopFrameLayout.AddChidren(new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Top | Gravity.Left,

            });

            Button mBackButton = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                Gravity = Gravity.Top | Gravity.Left
            };
            mTopFrameLayout.AddChidren(mBackButton);
            mBackButton.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // Moves the settings pager to the second-to-last page, which closes this page.
                UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 2;
            };


            AddChidren(mFrameLayout = new FrameLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 90),
                Y = mTopFrameLayout.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            });

            AddChidren(new Button
            {
                Y = mTopFrameLayout.Bottom,
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(50),
                BackgroundColor = 0xffffffe0,
                TextSize = 11,
                TextID = MyInternationalizationString.OneKeyConfigurationGateway,
                TextColor = 0xff1f1f1f,
                IsMoreLines = true
            });



            Button mConfigButton = new Button
            {
                Y = Application.GetRealHeight(Application.DesignHeight - 90),
                Height = Application.GetRealHeight(90),
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.MainColor,
                TextID = MyInternationalizationString.OneKeyConfiguration,
                TextAlignment = TextAlignment.Center
            };
            AddChidren(mConfigButton);
            mConfigButton.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                RemoteSettingWithHDLMQTT();
            };
        }

        void RemoteSettingWithHDLMQTT()
        {
            // The spinner is started on the calling thread, which is the button's UI handler.
            MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.disposition) + "...");
            Task.Run(new Action(delegate ()
            {

                try
                {
                    // The && makes the admin command go out only after the model command
                    // succeeded; a failure already shows its own alert from
                    // CheckIsSuccessfulWithBytes.
                    if (SetGateWayModelInfo() && SetGateWayAdminInfo())
                    {
                        Application.RunOnMainThread(new Action(delegate ()
                        {
                            new Alert("", Language.StringByID(MyInternationalizationString.ConfigurationSucceeded), Language.StringByID(MyInternationalizationString.Close)).Show();
                        }));
                    }


                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.Message);
                    Application.RunOnMainThread(new Action(delegate ()
                    {
                        new Alert("", Language.StringByID(MyInternationalizationString.ConfigurationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                    }));

                }
                finally
                {
                    // The spinner is hidden in the finally block, so it goes away on success, on a
                    // failed reply and on an exception.
                    Application.RunOnMainThread(new Action(delegate ()
                    {
                        MainPage.Loading.Hide();
                    }));
                }

            }));
        }

        /// <summary>
        /// Builds a 60-byte payload. Byte 0 is the type code, bytes 1-20 the account, bytes 21-40
        /// the MAC without dots, bytes 41-48 the admin name and bytes 49-56 "c" plus the user ID.
        /// Bytes 57-59 stay zero.
        /// </summary>
        bool SetGateWayModelInfo()
        {
            byte[] commonData = new byte[60];
            string Account = MainPage.LoginUser.AccountString;
            string GateWayMac = gatewayDeicve.MAC.Replace(".", "");

            string adminAccount = "Admin";
            string localAccount = "c" + MainPage.LoginUser.ID;


            byte[] AccountBytes = new byte[20];
            byte[] tempAccountBytes = CommonPage.MyEncodingGB2312.GetBytes(Account);
            // Each field is copied into a zero-filled buffer of fixed size: longer text is cut off
            // and shorter text is padded with zeros. A 25-byte account keeps its first 20 bytes.
            Array.Copy(tempAccountBytes, 0, AccountBytes, 0, 20 < tempAccountBytes.Length ? 20 : tempAccountBytes.Length);


            byte[] GateWayMacBytes = new byte[20];
            byte[] tempGateWayMacBytes = CommonPage.MyEncodingGB2312.GetBytes(GateWayMac);
            Array.Copy(tempGateWayMacBytes, 0, GateWayMacBytes, 0, 20 < tempGateWayMacBytes.Length ? 20 : tempGateWayMacBytes.Length);


            byte[] adminAccountBytes = new byte[8];
            byte[] tempadminAccountBytes = CommonPage.MyEncodingGB2312.GetBytes(adminAccount);
            Array.Copy(tempadminAccountBytes, 0, adminAccountBytes, 0, 8 < tempadminAccountBytes.Length ? 8 : tempadminAccountBytes.Length);



            byte[] localAccountBytes = new byte[8];
            // For a user ID of 12345 this encodes "c12345" as 6 bytes, leaving 2 zero bytes in the
            // 8-byte field.
            byte[] templocalAccountBytes = CommonPage.MyEncodingGB2312.GetBytes(localAccount);
            Array.Copy(templocalAccountBytes, 0, localAccountBytes, 0, 8 < templocalAccountBytes.Length ? 8 : templocalAccountBytes.Length);





            commonData[0] = TYPERenvetoMQTT;

            Array.Copy(AccountBytes, 0, commonData, 1, 20);

            Array.Copy(GateWayMacBytes, 0, commonData, 21, 20);

            Array.Copy(adminAccountBytes, 0, commonData, 41, 8);

            Array.Copy(localAccountBytes, 0, commonData, 49, 8);

            // Sends the command to the gateway's subnet and device IDs and waits for a reply; a
            // null reply is handled as no response.
            byte[] backBytes = Control.ControlBytesSendHasReturn(Command.SetGateWayModelInfo, gatewayDeicve.SubnetID, gatewayDeicve.DeviceID, commonData);

            String errorStr = Language.StringByID(MyInternationalizationString.ConfigurationFailed) + "(1)";


            return CheckIsSuccessfulWithBytes(backBytes, errorStr);
        }

        /// <summary>
        /// Builds a 73-byte payload: the account in bytes 0-35, the value 1 in byte 36 and the
        /// current region Id as text in bytes 37-72. Longer values are cut off at 36 bytes.
        /// </summary>
        bool SetGateWayAdminInfo()
        {


            byte[] AccountBytes = CommonPage.MyEncodingGB2312.GetBytes(MainPage.LoginUser.AccountString);
            byte[] RegionBytes = CommonPage.MyEncodingGB2312.GetBytes(UserConfig.Instance.CurrentRegion.Id.ToString());



            byte[] commonData = new byte[73];

            commonData[36] = 1;

            Array.Copy(AccountBytes, 0, commonData, 0, 36 < AccountBytes.Length ? 36 : AccountBytes.Length);

            Array.Copy(RegionBytes, 0, commonData, 37, 36 < RegionBytes.Length ? 36 : RegionBytes.Length);


            byte[] backBytes = Control.ControlBytesSendHasReturn(Command.SetGateWayAdminInfo, gatewayDeicve.SubnetID, gatewayDeicve.DeviceID, commonData);

            String errorStr = Language.StringByID(MyInternationalizationString.ConfigurationFailed) + "(2)";
            return CheckIsSuccessfulWithBytes(backBytes, errorStr);
        }


        /// <summary>
        /// A null reply shows the no-response alert. Otherwise the first reply byte must be 0xf8
        /// for success, and any other value shows errorStr. The "(1)" or "(2)" in errorStr tells
        /// which command failed.
        /// </summary>
        bool CheckIsSuccessfulWithBytes(byte[] backBytes, String errorStr)
        {
            if (backBytes == null)
            {
                Application.RunOnMainThread(new Action(delegate ()
                {
                    new Alert("", Language.StringByID(MyInternationalizationString.GatewayNoResponse), Language.StringByID(MyInternationalizationString.Close)).Show();
                }));
                return false;
            }

            if (backBytes[0] == 0xf8)
            {
                return true;
            }
            else
            {
                Application.RunOnMainThread(new Action(delegate ()
                {
                    new Alert("", errorStr, Language.StringByID(MyInternationalizationString.Close)).Show();
                }));
                return false;
            }
        }
    }
}
