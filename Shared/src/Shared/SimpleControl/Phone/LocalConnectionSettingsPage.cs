/*
 * Builds a settings page for local connections: a header with a back button, a switch for local
 * encryption, a row that opens a password dialog, and a tip bar pinned to the bottom of the
 * screen. The switch starts from BusSocket.IsLocalEncrypt and writes it back on every tap. The
 * dialog stores a non-empty password through UserConfig.SetLocalEncryptKey and then saves the user
 * config. The constructor creates nothing, so ShowPage must be called before the page is shown.
 */
using System;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class LocalConnectionSettingsPage : BaseFrameLayout
    {

        Button btnSensorName;
        Button btnStatus;
        Button btnTitle;

        public LocalConnectionSettingsPage()
        {
        }

        /// <summary>
        /// The back button ends up here. Hiding the global loading indicator before detaching keeps
        /// one left running from outliving the page.
        /// </summary>
        public override void RemoveFromParent()
        {
            MainPage.Loading.Hide();
            base.RemoveFromParent();
        }

        /// <summary>
        /// Shows the page.
        /// </summary>
        public void ShowPage()
        {
            FrameLayout layout2 = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(layout2);

            btnTitle = new Button
            {
                Width = Application.GetRealWidth(400),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.LocalConnectionSettings,
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1,
                Height = Application.GetMinReal(90),
                SelectedTextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.CenterHorizontal

            };
            layout2.AddChidren(btnTitle);

            Button ReturnBtn = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            layout2.AddChidren(ReturnBtn);

            ReturnBtn.MouseUpEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
           
            // Body height is the design height minus 126 for the header (36 offset plus 90 high)
            // and minus 60 for the tip bar. The body therefore ends where btnServerTip begins, at
            // DesignHeight - 60.
            FrameLayout layout3 = new FrameLayout
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 60),
                Y = layout2.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(layout3);

          
            // Added to the page itself rather than to layout3, with multi-line text so a long tip
            // wraps inside its 60-unit height.
            Button btnServerTip = new Button {
                Width = LayoutParams.MatchParent,
                Y = Application.GetRealHeight(Application.DesignHeight - 60),
                Height = Application.GetRealHeight(60),
                BackgroundColor = 0xFFFFFFE0,
                TextSize = 11,
                TextID = R.MyInternationalizationString.TipsSelectServer,
                TextColor = 0xFF1F1F1F,
                IsMoreLines = true
            };
            AddChidren(btnServerTip);


            FrameLayout encryptionLayout = new FrameLayout
            {
                Height = Application.GetRealHeight(100)
            };
            layout3.AddChidren(encryptionLayout);

            // Serves only as a label (Enable is false) next to the switch and reuses the page
            // title text.
            Button btnServiceIPTitle = new Button {
                X = Application.GetRealWidth(40),
                TextAlignment = TextAlignment.Left,
                TextID = R.MyInternationalizationString.LocalConnectionSettings,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                Enable = false
            };
            encryptionLayout.AddChidren(btnServiceIPTitle);

            var tempSiwtch = new Button()
            {
                Width = Application.GetMinRealAverage(90),
                Height = Application.GetMinRealAverage(53),
                X = Application.GetRealWidth(530),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "Item/SwitchClose.png",
                SelectedImagePath = "Item/SwitchOpen.png",
                IsSelected = BusSocket.IsLocalEncrypt,
            };
            encryptionLayout.AddChidren(tempSiwtch);
            // Flips the image first, then copies the new state to BusSocket.IsLocalEncrypt, so the
            // switch and the setting stay in step. This page writes nothing to the user config for
            // this switch.
            tempSiwtch.MouseUpEventHandler +=(sender3, e3) =>
            {
                tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                BusSocket.IsLocalEncrypt = tempSiwtch.IsSelected;
            };

            FrameLayout layout4 = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = encryptionLayout.Bottom
            };
            layout3.AddChidren(layout4);

            Button btnModifyPas = new Button {
                X = Application.GetRealWidth(40),
                TextID = R.MyInternationalizationString.ModifyPasswrod,
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1
            };
            layout4.AddChidren(btnModifyPas);

            Button imgModifyPas = new Button {
                X = Application.GetRealWidth(580),
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png"
            };
            layout4.AddChidren(imgModifyPas);

            // One handler is shared by the row, its label and its arrow, so a release anywhere on
            // the row opens the password dialog. Despite its name, it is attached to MouseUp
            // events.
            EventHandler<MouseEventArgs> DownEvent = (sender, e) =>
            {
                ShowDialog();
            };

            layout4.MouseUpEventHandler += DownEvent;
            btnModifyPas.MouseUpEventHandler += DownEvent;
            imgModifyPas.MouseUpEventHandler += DownEvent;

            // A 5-unit strip in the main colour at the top of the row acts as a separator. layout5
            // below holds only a matching strip, which closes the list.
            Button btnLine = new Button {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            layout4.AddChidren(btnLine);

            FrameLayout layout5 = new FrameLayout {
                Height = Application.GetRealHeight(100),
                Y = layout4.Bottom
            };
            layout3.AddChidren(layout5);


            Button btnBottomLine = new Button {
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            layout5.AddChidren(btnBottomLine);
        }

        /// <summary>
        /// Shows a dialog with a masked password field filled from pasKey and with Cancel and Save
        /// buttons. The only caller passes no argument, so the default is used. Cancel closes the
        /// dialog without changing anything.
        /// </summary>
        private void ShowDialog(string pasKey = "")
        {
            Dialog dialog = new Dialog();
            FrameLayout layout = new FrameLayout {
                Gravity = Gravity.Center,
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(300),
                BackgroundColor = SkinStyle.Current.DialogColor,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 1
            };
            dialog.AddChidren(layout);
            EditText etPassword = new EditText {
                Y = Application.GetRealHeight(80),
                Gravity = Gravity.CenterHorizontal,
                Width = Application.GetRealWidth(350),
                Height = Application.GetRealHeight(70),
                Text = pasKey,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor,
                Radius = 1,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.BorderColor,
                SecureTextEntry = true,
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.InputPassword)
            };
            layout.AddChidren(etPassword);

            FrameLayout layout2 = new FrameLayout {
                Y = Application.GetRealHeight(213),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.Black50Transparent
            };
            layout.AddChidren(layout2);
            Button cancelBtn = new Button {
                Width = Application.GetRealWidth(250),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.cancel,
                TextColor = SkinStyle.Current.TextColor,
                BackgroundColor = SkinStyle.Current.ButtonColor
            };
            layout2.AddChidren(cancelBtn);

            cancelBtn.MouseUpEventHandler += (sender, e) =>
            {
                dialog.Close();
            };

            // Cancel.Right + 1 leaves a one-unit gap between the two 250-wide buttons.
            Button ModifyBtn = new Button {
                X = cancelBtn.Right + 1,
                Width = Application.GetRealWidth(250),
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.SAVE,
                TextColor = SkinStyle.Current.TextColor,
                BackgroundColor = SkinStyle.Current.ButtonColor
            };
            layout2.AddChidren(ModifyBtn);

            // An empty field shows an alert and keeps the dialog open. Otherwise the key is set,
            // the config is saved, and only then is the dialog closed, so an exception from either
            // call leaves the dialog open.
            ModifyBtn.MouseUpEventHandler += (sender, e) =>
            {
                string newPas = etPassword.Text;
                if (string.IsNullOrEmpty(newPas))
                {
                    Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PasswordIsEmpty), Language.StringByID(R.MyInternationalizationString.Close));
                    alert.Show();
                    return;
                }
                UserConfig.Instance.SetLocalEncryptKey(newPas);
                UserConfig.Instance.SaveUserConfig();
                dialog.Close();
            };

            dialog.Show();
        }
    }

}
