/*
 * Shows the six device categories a YIPanel can be given, each as a row that opens AddDevice for
 * that category. A tap maps the row's localized text to a class byte and to the DeviceType names
 * that belong to it. It then creates AddDevice on MainFrameLayout, resets
 * AddDevice.LocalListChosen, and calls Show with the panel, the category text, the type names and
 * the byte. LocalDeviceListPage compares its name against these same localized texts, so the
 * category travels between pages as text.
 */
using System;
using System.Collections.Generic;
using Shared;
using Shared.SimpleControl;
using System.Threading.Tasks;
using static Shared.SimpleControl.MainPage;
using R = Shared.SimpleControl.R;

namespace SmartHome.UI.SimpleControl.Phone
{
    public class PanelDeviceType : FrameLayout
    {
        public void Show(YIPanel yipanel)
        {
            // This page sets its own fixed colours and does not use SkinStyle.
            BackgroundColor = 0xFF1F1F1F;
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(30),
            });
            var topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
            };

            AddChidren(topFrameLayout);

            Button btntitle = new Button()
            {
                TextID = R.MyInternationalizationString.device,
                TextSize = 17,
            };
            topFrameLayout.AddChidren(btntitle);



            var btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topFrameLayout.AddChidren(btnBack);
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();

            };
            var VerticalScrolViewLayout = new Shared.VerticalScrolViewLayout
            {
                Y = topFrameLayout.Bottom,

                Height = Application.GetRealHeight(1006),
                BackgroundColor = 0xFF2F2F2F
            };
            AddChidren(VerticalScrolViewLayout);
            // The order of this list sets the order of the rows on screen. Each entry is the
            // localized string itself, which the tap handler later uses as the key for the class
            // mapping.
            var datalist = new List<string>();
            datalist.Add(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Lights));
            datalist.Add(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Curtains));
            datalist.Add(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.AC));
            datalist.Add(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.MusicModel));
            datalist.Add(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.FoolHeat));
            datalist.Add(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.ReshAirRead));
            foreach (var name in datalist)
            {
                var MusicChoice = new RowLayout
                {
                    Height = Application.GetRealHeight(100),
                    BackgroundColor = 0xFF323232,
                };
                VerticalScrolViewLayout.AddChidren(MusicChoice);
                Button btnName = new Button()
                {
                    Width = Application.GetRealWidth(200),
                    Text = name,
                    TextAlignment = TextAlignment.CenterVertical,
                    X = Application.GetRealWidth(40),
                };
                MusicChoice.AddChidren(btnName);

                var MusicChoiceImage = new Button
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(550)
                };
                MusicChoice.AddChidren(MusicChoiceImage);

                // Each row's handler captures name from its own loop pass, so each row passes its
                // own category.
                EventHandler<MouseEventArgs> MusicButtonClick = (sender, e) =>
                {
                    // bytevalue stays 0 and typeList stays empty when name matches none of the six
                    // texts. Class bytes are: lights 1, curtains 2, AC 7, FoolHeat 8, MusicModel
                    // 9, ReshAirRead 19. Lights 1 and curtains 2 match the values
                    // LocalDeviceListPage's largeClass gives those groups. typeList holds enum
                    // names as text, for example "LightSwitch", not enum values.
                    byte bytevalue = 0;
                    List<string> typeList = new List<string>();
                    typeList.Clear();
                    if (Language.StringByID(R.MyInternationalizationString.Lights) == name)
                    {
                        bytevalue = 1;
                        typeList.Add(DeviceType.LightSwitch.ToString());
                        typeList.Add(DeviceType.LightDimming.ToString());
                    }
                    else if (Language.StringByID(R.MyInternationalizationString.Curtains) == name)
                    {
                        bytevalue = 2;
                        typeList.Add(DeviceType.CurtainModel.ToString());
                        typeList.Add(DeviceType.CurtainTrietex.ToString());
                        typeList.Add(DeviceType.CurtainRoller.ToString());
                    }
                    else if (Language.StringByID(R.MyInternationalizationString.AC) == name)
                    {
                        bytevalue = 7;
                        typeList.Add(DeviceType.HVAC.ToString());
                    }
                    else if (Language.StringByID(R.MyInternationalizationString.FoolHeat) == name)
                    {
                        bytevalue = 8;
                        typeList.Add(DeviceType.FoolHeat.ToString());
                    }
                    else if (Language.StringByID(R.MyInternationalizationString.MusicModel) == name)
                    {
                        bytevalue = 9;
                        typeList.Add(DeviceType.MusicModel.ToString());
                    }
                    else if (Language.StringByID(R.MyInternationalizationString.ReshAirRead) == name)
                    {
                        bytevalue = 19;
                        typeList.Add(DeviceType.FreshAir.ToString());
                    }
                    // The loading overlay starts on the tapping thread and is hidden on the main
                    // thread right before AddDevice is built. Task.Run only hands the work back
                    // through RunOnMainThread.
                    MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                    Task.Run(() =>
                           {
                               Application.RunOnMainThread(() =>
                           {
                               MainPage.Loading.Hide();
                               var adev = new AddDevice();
                               MainFrameLayout.AddChidren(adev);
                               // LocalListChosen is reset to false before the page opens;
                               // LocalDeviceListPage sets it back to true when it closes.
                               AddDevice.LocalListChosen = false;
                               adev.Show(yipanel, name, typeList, bytevalue);
                           });
                           });

                };
                MusicChoice.MouseUpEventHandler += MusicButtonClick;
                btnName.MouseUpEventHandler += MusicButtonClick;
                MusicChoiceImage.MouseUpEventHandler += MusicButtonClick;
            }
        }
    }
}
