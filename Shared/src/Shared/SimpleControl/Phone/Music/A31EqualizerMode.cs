/*
 * Builds a full-screen panel for choosing an equalizer mode on a networked player and keeps its
 * five mode buttons in step with the device. Show stores the player, lays out a title bar and a
 * column of mode buttons, then asks the device for its current mode. Each mode button, when
 * released, highlights itself, sets the other four to white and sends its mode number over HTTP.
 * Both requests run on background tasks, and the status reply is applied back on the main thread.
 * Show must run before either request, since both read the player's IPAddress from the stored
 * field.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Shared.Net;

namespace Shared.SimpleControl.Phone.Music
{
    class A31EqualizerMode : FrameLayout
    {
        Button classicalmodel;
        Button popularmodel;
        Button jazzymodel;
        Button vocalmodel;
        Button closemodel;
        /// <summary>
        /// Set by Show and read inside the background requests to build their URLs; it stays null
        /// until Show runs.
        /// </summary>
        A31MusicModel currentMusiceA31 = null;

        public void Show(A31MusicModel a31)
        {
            currentMusiceA31 = a31;
            // Strip 30 design units tall above the title bar, which starts at Y 30 so the two sit
            // flush.
            this.AddChidren(new Button() { Height = Application.GetRealHeight(30), BackgroundColor = SkinStyle.Current.MainColor });

            FrameLayout titleFrameLayout = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30), BackgroundColor = SkinStyle.Current.MainColor };
            this.AddChidren(titleFrameLayout);
            Button t = new Button() { Text = "均衡器模式" };
            titleFrameLayout.AddChidren(t);
            Button closeButton = new Button() { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.Left | Gravity.VCenter, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            titleFrameLayout.AddChidren(closeButton);
            // Back acts on mouse down and detaches the whole panel, while the mode buttons act on
            // mouse up.
            closeButton.MouseDownEventHandler += (sender, e) =>
              {
                  this.RemoveFromParent();
              };
            Button renvetoB = new Button() { Width = Application.GetRealWidth(104), Height = Application.GetRealHeight(32), X = Application.GetRealWidth(530), Gravity = Gravity.Left | Gravity.VCenter, UnSelectedImagePath = "MusicIcon/RENVETO.png" };
            titleFrameLayout.AddChidren(renvetoB);
            

            // Fills the design height left after the 130 units used by the top strip and title
            // bar; the buttons below sit at Y 80, 220, 360, 500 and 640, a step of 140.
            FrameLayout modeFrameLayout = new FrameLayout() { Height = Application.GetRealHeight(Application.DesignHeight-130), BackgroundColor = 0xFF2F2F2F, Y = Application.GetRealHeight(130) };

            this.AddChidren(modeFrameLayout);
            classicalmodel = new Button() { Width = Application.GetRealWidth(160), Height = Application.GetRealHeight(100), Text = "古典模式",Y=Application.GetRealHeight(80),X= Application.GetRealWidth(30) }; 
            modeFrameLayout.AddChidren(classicalmodel);
            // Every mode handler sets all five colors, so exactly one button ends up highlighted.
            // The handlers name buttons created further down, which works because they only run
            // after Show has built all five.
            classicalmodel.MouseUpEventHandler += (sender, e) =>
              {
                  classicalmodel.TextColor = 0xFFFE5E00;
                  popularmodel.TextColor = 0xFFFFFFFF;
                  jazzymodel.TextColor = 0xFFFFFFFF;
                  vocalmodel.TextColor = 0xFFFFFFFF;
                  closemodel.TextColor = 0xFFFFFFFF;
                  sendCommand(1);
              };
            popularmodel = new Button() { Width = Application.GetRealWidth(160), Height = Application.GetRealHeight(100), Text = "流行模式", Y = Application.GetRealHeight(220), X = Application.GetRealWidth(30) };
            modeFrameLayout.AddChidren(popularmodel);
            popularmodel.MouseUpEventHandler += (sender, e) =>
              {
                 
                  classicalmodel.TextColor = 0xFFFFFFFF;
                  popularmodel.TextColor =  0xFFFE5E00;
                  jazzymodel.TextColor = 0xFFFFFFFF;
                  vocalmodel.TextColor = 0xFFFFFFFF;
                  closemodel.TextColor = 0xFFFFFFFF; 
                  sendCommand(2);
              };
            jazzymodel = new Button() { Width = Application.GetRealWidth(160), Height = Application.GetRealHeight(100), Text = "爵士模式", Y = Application.GetRealHeight(360), X = Application.GetRealWidth(30) };
            modeFrameLayout.AddChidren(jazzymodel);
            jazzymodel.MouseUpEventHandler += (sender, e) =>
              {

                  classicalmodel.TextColor = 0xFFFFFFFF;
                  popularmodel.TextColor = 0xFFFFFFFF;
                  jazzymodel.TextColor = 0xFFFE5E00;
                  vocalmodel.TextColor = 0xFFFFFFFF;
                  closemodel.TextColor = 0xFFFFFFFF;
                  sendCommand(3);
              };
            vocalmodel = new Button() { Width = Application.GetRealWidth(160), Height = Application.GetRealHeight(100), Text = "歌唱模式", Y = Application.GetRealHeight(500), X = Application.GetRealWidth(30) };
            modeFrameLayout.AddChidren(vocalmodel);
            vocalmodel.MouseUpEventHandler += (sender, e) =>
              {

                  classicalmodel.TextColor = 0xFFFFFFFF;
                  popularmodel.TextColor = 0xFFFFFFFF;
                  jazzymodel.TextColor = 0xFFFFFFFF;
                  vocalmodel.TextColor = 0xFFFE5E00;
                  closemodel.TextColor = 0xFFFFFFFF;
                  sendCommand(4);
              };
            closemodel = new Button() { Width = Application.GetRealWidth(160), Height = Application.GetRealHeight(100), Text = "关闭均衡", Y = Application.GetRealHeight(640), X = Application.GetRealWidth(30) };
            modeFrameLayout.AddChidren(closemodel);
            closemodel.MouseUpEventHandler += (sender, e) =>
              {

                  classicalmodel.TextColor = 0xFFFFFFFF;
                  popularmodel.TextColor = 0xFFFFFFFF;
                  jazzymodel.TextColor = 0xFFFFFFFF;
                  vocalmodel.TextColor = 0xFFFFFFFF;
                  closemodel.TextColor = 0xFFFE5E00;
                  // Turning the equalizer off sends mode 0, the same value updateStatus maps back
                  // to this button.
                  sendCommand(0);
              };
            // Called last because its continuation writes to whichever of the five buttons matches
            // the reply.
            updateStatus();
        }

        /// <summary>
        /// Returns at once and ignores the reply body; any exception is caught inside the task, so
        /// the highlight set by the caller stays as it is. For example, mode 3 requests
        /// /httpapi.asp?command=setPlayerCmd:equalizer:3 on the player's address.
        /// </summary>
        void sendCommand(int mode)
        {
            Task.Run(() =>
            {
                MyWebClient myWebClient = new MyWebClient();
                try
                {
                    myWebClient.DownloadData(new Uri("http://" + currentMusiceA31.IPAddress + "/httpapi.asp?command=setPlayerCmd:equalizer:"+mode));
                }
                catch
                {

                }
            });
        }
        /// <summary>
        /// Reads the current mode as UTF-8 text; on any failure the task yields null, which matches
        /// no branch below.
        /// </summary>
        void updateStatus()
        {
            Task.Run(() =>
            {
                MyWebClient myWebClient = new MyWebClient();
                try
                {
                    var bytes = myWebClient.DownloadData(new Uri("http://" + currentMusiceA31.IPAddress + "/httpapi.asp?command=getEqualizer"));
                    return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                }
                catch
                {
                    return null;
                }
            }).ContinueWith(t => Application.RunOnMainThread(() =>
            {
                string result = t.Result;
                // The reply must equal the digit exactly, so a reply with extra whitespace or text
                // highlights nothing. Only the matching button is changed and the other four are
                // left untouched.
                if (result == "1")
                {
                    classicalmodel.TextColor = 0xFFFE5E00; 
                }
                else if (result == "2")
                {
                    popularmodel.TextColor = 0xFFFE5E00;
                }
                else if (result == "3")
                {
                    jazzymodel.TextColor = 0xFFFE5E00;
                }
                else if (result == "4")
                {
                    vocalmodel.TextColor = 0xFFFE5E00;
                }
                else if (result == "0")
                {
                    closemodel.TextColor = 0xFFFE5E00;
                }
            }));
        }
    }
}
