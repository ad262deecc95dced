/*
 * Builds a music player's settings screen and sends the chosen changes to the player over TCP.
 * Show takes the player model, stores it, and lays out a header plus scrolling rows. Tapping a row
 * either opens another page on the main frame layout or opens a dialog whose controls call send.
 * send wraps a text command in a 20-byte header and writes it on a background thread; EqGetSend
 * uses the same framing but waits for a reply and decodes it. The equalizer dialog turns slider
 * positions 0 to 100 into steps 0 to 10 for sending, and equpdate turns a step read back from the
 * player into a slider position and a dB label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Shared;
using Shared.SimpleControl;
using SmartHome.UI.SimpleControl.Phone.Music;
using Shared.SimpleControl.Phone.Music;
using R = Shared.SimpleControl.R;


namespace SmartHome
{

    /// <summary>
    /// The page's content is created only by Show, so a new page shows nothing until Show runs.
    /// Calling Show a second time adds a second full set of children on top of the first.
    /// </summary>
    public class SetUpPage : FrameLayout
    {
        /// <summary>
        /// The handlers in Show capture the parameter directly, while init reads this field, so
        /// init depends on Show having run first.
        /// </summary>
        private A31MusicModel a31;
        /// <summary>
        /// Builds the whole page in one pass, from the header down to the rows. IPAddress is later
        /// passed to IPAddress.Parse in send and EqGetSend. A value that isn't a plain IP literal
        /// makes every network call on this page fail silently, because both methods swallow the
        /// exception.
        /// </summary>
        public void Show(A31MusicModel a31)
        {
            this.a31 =a31;
            // A plain colored strip 36 units high. The 100-unit bar below starts at Y 36, so the
            // strip and the bar together take 136 design units.
            this.AddChidren(new Button
            {
                Height=Application.GetRealHeight(36),
                BackgroundColor=SkinStyle.Current.MusicTopFrameLayout
            });
            var topFrame=new FrameLayout()
            {
               Height=Application.GetRealHeight(100),
               Y=Application.GetRealHeight(36),
               BackgroundColor=SkinStyle.Current.MusicTopFrameLayout
            };
            this.AddChidren(topFrame);
             Button title=new Button()
            {
                TextID=R.MyInternationalizationString.Musicset,
                TextColor=SkinStyle.Current.MusicTextColor
            };
            topFrame.AddChidren(title);
             Button backButton=new Button()
            {
                Width=Application.GetRealWidth(82),
                Height=Application.GetRealHeight(89),
                X=Application.GetRealWidth(10),
                Gravity=Gravity.Left,
                UnSelectedImagePath="MusicIcon/HomepageBack.png"
            };
            topFrame.AddChidren(backButton);
          

            // Closing only removes the page from its parent. The player model and any send thread
            // still running are left as they are.
            backButton.MouseDownEventHandler+= (sender,e)=>{
              RemoveFromParent();
            };
          
 Button LogoButton=new Button()
            {
                Width=Application.GetRealWidth(154),
                Height=Application.GetRealHeight(90),
                X=Application.GetRealWidth(486),
                Gravity=Gravity.Left,
                UnSelectedImagePath=Shared.SimpleControl.MainPage.LogoString
    
            };
            topFrame.AddChidren(LogoButton);



            // Placed right under the header. With 36 plus 100 design units used above, a height of
            // DesignHeight minus 136 fills the rest of the screen.
            var scrollFrame=new FrameLayout()
            {
                Y=topFrame.Bottom,
                Height=Application.GetRealHeight(Application.DesignHeight-136),
                BackgroundColor=SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            this.AddChidren(scrollFrame);
            var verticaScrolViewLayout=new VerticalScrolViewLayout();
            scrollFrame.AddChidren(verticaScrolViewLayout);

            // Each setting row is 100 units tall, with a label at X 30, an optional value and a
            // Next arrow at X 550. The vertical scroll view stacks the rows in the order they are
            // added.
            var playerRowLayout= new RowLayout()
            {
                Height=Application.GetRealHeight(100),
                LineColor=SkinStyle.Current.MusicRowLayoutLineColor              
            };
            verticaScrolViewLayout.AddChidren(playerRowLayout);
            Button playerTitle=new Button()
            {
                Height=Application.GetRealHeight(100),
                X=Application.GetRealWidth(30),
                TextAlignment=TextAlignment.Left,
                Text=Language.StringByID(R.MyInternationalizationString.Playername)+":",
                Width=Application.GetRealWidth(250),
                TextColor=SkinStyle.Current.MusicTextColor
            };
            playerRowLayout.AddChidren(playerTitle);
            // Name is read once, when the row is built. Nothing in Show updates this label later,
            // including after the rename page is used.
            Button playerName=new Button()
            {
                Height=Application.GetRealHeight(100),
                X=Application.GetRealWidth(350),
                TextAlignment=TextAlignment.Left,
                Text=a31.Name,
                Width=Application.GetRealWidth(250),
                TextColor=SkinStyle.Current.MusicTextColor
            };
            playerRowLayout.AddChidren(playerName);
            Button playerNext=new Button()
            {
                Width=Application.GetRealWidth(87),
                Height=Application.GetRealHeight(100),
                UnSelectedImagePath="MusicIcon/Next.png",
                SelectedImagePath="MusicIcon/NextSelecte.png",
                X=Application.GetRealWidth(550)
            };
            playerRowLayout.AddChidren(playerNext);
            // Shows the loading text, then posts from a worker thread back to the main thread.
            // There it hides the indicator, adds A31Rename on top of the main frame layout and
            // shows it for the same player.
            var playerClickListener=new EventHandler<MouseEventArgs>((sender,e)=>{
                Shared.SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                Task.Run(()=>{
                    Application.RunOnMainThread(()=>{
                         Shared.SimpleControl.MainPage.Loading.Hide();
                        var pc=new A31Rename();
                        Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(pc);
                        pc.show(a31);
                    });          
                });
            });
            // The same handler goes on the row and on each of its three children, so a tap on any
            // part of the row opens the rename page.
            playerRowLayout.MouseUpEventHandler+= playerClickListener;
            playerName.MouseUpEventHandler+=playerClickListener;
            playerTitle.MouseUpEventHandler+=playerClickListener;
            playerNext.MouseUpEventHandler+=playerClickListener;

            var bluetoothRowLayout= new RowLayout()
            {
                Height=Application.GetRealHeight(100),
                LineColor=SkinStyle.Current.MusicRowLayoutLineColor              
            };
            verticaScrolViewLayout.AddChidren(bluetoothRowLayout);
            Button bluetoothTitle=new Button()
            {
                Height=Application.GetRealHeight(100),
                X=Application.GetRealWidth(30),
                TextAlignment=TextAlignment.Left,
                TextID=R.MyInternationalizationString.Musicbluetooth,
                Width=Application.GetRealWidth(200),
                TextColor=SkinStyle.Current.MusicTextColor
            };
            bluetoothRowLayout.AddChidren(bluetoothTitle);

            Button bluetoothNext=new Button()
            {
                Width=Application.GetRealWidth(87),
                Height=Application.GetRealHeight(100),
                UnSelectedImagePath="MusicIcon/Next.png",
                SelectedImagePath="MusicIcon/NextSelecte.png",
                X=Application.GetRealWidth(550)
            };
            bluetoothRowLayout.AddChidren(bluetoothNext);
            // Each tap creates a new Dialog and a new set of controls, so nothing typed in an
            // earlier dialog carries over.
            var bluetoothClickListener=new EventHandler<MouseEventArgs>((sender,e)=>{
                Dialog window = new Dialog();
                window.Show();
                // Panel layout: 580 by 300, white, at X 30 and Y 330. The prompt sits at the top,
                // the edit box under it, a 2-unit rule at Y 218, and the two 80-unit buttons fill
                // the band from 220 to 300.
                FrameLayout frameLayout = new FrameLayout()
                {
                    Width = Application.GetRealWidth(580),
                    Height = Application.GetRealHeight(300),
                    X = Application.GetRealWidth(30),
                    Y = Application.GetRealHeight(330),
                    BackgroundColor = 0xFFFFFFFF
                };
                window.AddChidren(frameLayout);
                Button button = new Button()
                {
                    Width = Application.GetRealWidth(580),
                    Height = Application.GetRealHeight(80),
                    TextID = R.MyInternationalizationString.newbluetoothname,
                    Y =Application.GetRealHeight(10),
                    TextSize=16,
                    TextColor=SkinStyle.Current.MusicTipTextColor
                };
                frameLayout.AddChidren(button);
                EditText brandEdit = new EditText()
                {
                    Width = Application.GetRealWidth(540),
                    Height = Application.GetRealHeight(80),
                    Y = Application.GetRealHeight(80),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.Left,
                    BackgroundColor = SkinStyle.Current.MusicTipBackgroundColor,
                    Radius = 1,
                    BorderWidth = 1,
                    BorderColor = SkinStyle.Current.MusicEditBorderColor,     
                    TextColor=SkinStyle.Current.MusicTextColor          
                };
                frameLayout.AddChidren(brandEdit);
                Button lintButton = new Button()
                {                   
                    Height = Application.GetRealHeight(2),                
                    Y =Application.GetRealHeight(218),
                    BackgroundColor=0xFF666666
                };
                frameLayout.AddChidren(lintButton);
                RowLayout rowLayout = new RowLayout()
                {
                    Y =Application.GetRealHeight(220),
                    Height=Application.GetRealHeight(80),
                    Width =Application.GetRealWidth(289),
                    BackgroundColor=0xFFCCCCCC
                };
                frameLayout.AddChidren(rowLayout);
                    Button button1 = new Button()
                    {                      
                        TextID = R.MyInternationalizationString.cancel,
                        TextSize = 18  ,TextColor=SkinStyle.Current.MusicTextColor
                    };
                    rowLayout.AddChidren(button1);
                    // Cancel only closes the dialog; nothing is sent.
                    button1.MouseUpEventHandler +=((sender1, e1) =>
                    {
                        window.Close();
                    });

                    // Cancel spans 0 to 289, this divider 289 to 291 and confirm 291 to 580, so
                    // the three together fill the panel's 580-unit width.
                    Button lintButton1 = new Button()
                {                   
                    Y=Application.GetRealHeight(220),
                    Height=Application.GetRealHeight(80),
                    Width =Application.GetRealWidth(2),
                    X =Application.GetRealHeight(289),
                    BackgroundColor=0xFF666666
                };
                frameLayout.AddChidren(lintButton1);
                RowLayout rowLayout1 = new RowLayout()
                {
                    Y=Application.GetRealHeight(220),
                    X = Application.GetRealWidth(291),
                    Height = Application.GetRealHeight(80),
                    Width =Application.GetRealWidth(289),
                    BackgroundColor = 0xFFCCCCCC
                };
                frameLayout.AddChidren(rowLayout1);
                    Button button2 = new Button()
                    {                      
                        TextID = R.MyInternationalizationString.confirm,
                        TextSize = 18,TextColor=SkinStyle.Current.MusicTextColor
                    };
                    rowLayout1.AddChidren(button2);
                    button2.MouseUpEventHandler +=((sender1, e1) =>
                    {
                        // A blank or whitespace-only name shows an alert and returns early,
                        // leaving the dialog open for another try.
                        if(brandEdit.Text.Trim()==""){
                            new Alert(Shared.Language.StringByID(R.MyInternationalizationString.Tip), Shared.Language.StringByID(R.MyInternationalizationString.nameisempty), Shared.Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        // The trimmed name is wrapped as "MCU+PAS+BT" + name + "*&". send returns
                        // at once, so the dialog closes before the player has been reached, and
                        // any connection error is never shown to the user.
                        send(a31.IPAddress, "MCU+PAS+BT"+brandEdit.Text.Trim()+"*&");                       
                        window.Close();
                    });
            });
            bluetoothRowLayout.MouseUpEventHandler+=bluetoothClickListener;
            bluetoothTitle.MouseUpEventHandler+=bluetoothClickListener;
            bluetoothNext.MouseUpEventHandler+=bluetoothClickListener;

            var equalRowLayout= new RowLayout()
            {
                Height=Application.GetRealHeight(100),
                LineColor=SkinStyle.Current.MusicRowLayoutLineColor              
            };
            verticaScrolViewLayout.AddChidren(equalRowLayout);
            Button equalTitle=new Button()
            {
                Height=Application.GetRealHeight(100),
                X=Application.GetRealWidth(30),
                TextAlignment=TextAlignment.Left,
                TextID=R.MyInternationalizationString.equalizer,
                Width=Application.GetRealWidth(200),
                TextColor=SkinStyle.Current.MusicTextColor
            };
            equalRowLayout.AddChidren(equalTitle);
            Button equalNext=new Button()
            {
                Width=Application.GetRealWidth(87),
                Height=Application.GetRealHeight(100),
                UnSelectedImagePath="MusicIcon/Next.png",
                SelectedImagePath="MusicIcon/NextSelecte.png",
                X=Application.GetRealWidth(550)
            };
            equalRowLayout.AddChidren(equalNext);
            // The equalizer dialog is 600 by 400, with a header and one row each for treble (Y
            // 130) and bass (Y 270). Each row holds a label, a 350-wide slider at X 120 and a dB
            // readout at X 510 that starts at "0db".
            var equalClickListener=new EventHandler<MouseEventArgs>((sender,e)=>{
                Dialog dialog = new Dialog()
                {
                    BackgroundColor = SkinStyle.Current.MusicDialogBackgroundColor,
                    Width = Application.GetRealWidth(600),
                    Height = Application.GetRealHeight(400)
                };
                dialog.Show();
                FrameLayout topFrameLayout = new FrameLayout()
                {
                    Width = dialog.Width,BackgroundColor=SkinStyle.Current.MusicTopFrameLayout,
                   Height = Application.GetRealHeight(100)
                };
                dialog.AddChidren(topFrameLayout);
                Button title_button = new Button()
                {
                    TextID = R.MyInternationalizationString.EqualizerSettings,TextColor=SkinStyle.Current.MusicTextColor
                };
                topFrameLayout.AddChidren(title_button);
                Button dialogBackButton = new Button()
                {
                    Width = Application.GetRealWidth(82),
                    Height = Application.GetRealHeight(89),
                    X = Application.GetRealWidth(10),
                    Gravity = Gravity.Left,
                    UnSelectedImagePath = "MusicIcon/HomepageBack.png"
                };
                topFrameLayout.AddChidren(dialogBackButton);
                // The dialog closes on press. Any send already started by a slider keeps running.
                dialogBackButton.MouseDownEventHandler += (sender1, e1) =>
                {
             dialog.Close();
                };
               
                FrameLayout FrameLayoutGreble = new FrameLayout()
                {
                    Y = Application.GetRealHeight(130),
                    Width = Application.GetRealWidth(600),
                    Height = Application.GetRealHeight(100)
                };
                dialog.AddChidren(FrameLayoutGreble);
                Button btnGreble = new Button()
                {
                    Width = Application.GetRealWidth(100),
                    Height = Application.GetRealHeight(100),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.Left,
                    TextAlignment = TextAlignment.Left,
                    TextID=R.MyInternationalizationString.treble,TextColor=SkinStyle.Current.MusicTextColor
                };
                FrameLayoutGreble.AddChidren(btnGreble);
               Button btnCurrentTreble = new Button()
                    {
                        Width =Application.GetRealWidth(90),Height=Application.GetRealHeight(100),X=Application.GetRealWidth(510),
                        Gravity = Gravity.Left,
                        TextAlignment = TextAlignment.Left,TextColor=SkinStyle.Current.MusicTextColor,Text="0db"
                    };
                    FrameLayoutGreble.AddChidren(btnCurrentTreble);    
               
               
                 HorizontalSeekBar trebleSeekBar = new HorizontalSeekBar()
                 {
                    Width=Application.GetRealWidth(350),
                    Radius =(uint)Application.GetRealHeight(25),
                     X = Application.GetRealWidth(120),
                     ProgressColor =0xFFFFAE00,
                     ThumbRadius=11,
                     ThumbColor=SkinStyle.Current.HorizontalSeekBarThumbColor
                 };
                FrameLayoutGreble.AddChidren(trebleSeekBar);
                 // These hold the last step and dB value the treble slider mapped to, and the
                 // handler below captures them. They start at step 5 and 0 dB, the middle of the
                 // range, and keep their old values when a progress value falls outside 0 to 100.
                 int trebleit = 5;
                int trebledb=0;
                 // Every progress change sends at once, so a drag produces one send per change;
                 // send aborts an earlier unfinished send where the runtime allows it. The 0 to
                 // 100 range is cut into eleven bands, nine values wide except the last, which
                 // covers 90 to 100. For example, progress 60 falls in 53 to 62, giving step 6 and
                 // +1 dB, so the label reads "+1db".
                 trebleSeekBar.ProgressChanged += (sender2, e2) =>
                 {
            if (0 <= e2 && e2 <= 8)
            {
                trebleit=0;
                trebledb=-5;
            }
            else if (8 < e2 && e2 <= 17)
            {
                trebleit=1;
                  trebledb=-4;
            }
            else if (17 < e2 && e2 <= 26)
            {
                trebleit=2;
                  trebledb=-3;
            }
            else if (26 < e2 && e2 <= 35)
            {
                trebleit=3;
                trebledb=-2;
            }
            else if (35 < e2 && e2 <= 44)
            {
                trebleit=4;
                trebledb=-1;
            }
            else if (44 < e2 && e2 <= 53)
            {
                trebleit=5;
                trebledb=0;
            }
            else if (53 < e2 && e2 <= 62)
            {
                trebleit=6;
                 trebledb=1;
            }
            else if (62 < e2 && e2 <= 71)
            {
                trebleit=7;
                     trebledb=2;
            }
            else if (71 < e2 && e2 <= 80)
            {
                trebleit=8;
                 trebledb=3;
            }
            else if (80 < e2 && e2 <= 89)
            {
                trebleit=9;
                  trebledb=4;
            }
            else if (89 < e2 && e2 <= 100)
            {
                trebleit=10;
                  trebledb=5;
            }
// Negative values already carry "-" from ToString, so only positive ones get an explicit "+". Zero
// lands in the else branch as "0db".
if(-5<=trebledb && trebledb<=-1)
{
btnCurrentTreble.Text=trebledb.ToString()+"db";
}else if(1<=trebledb && trebledb<=5){
btnCurrentTreble.Text="+"+trebledb.ToString()+"db";
}else{
    btnCurrentTreble.Text="0db";
}
                       // Only the step, 0 to 10, goes to the player, as
                       // "MCU+PAS+EQSet:treble:<step>&". The dB value is used for display only.
                       send(a31.IPAddress,string.Format("MCU+PAS+EQSet:treble:{0}&",trebleit));
                 
                 };
                




             FrameLayout FrameLayoutbass = new FrameLayout()
                {
                    Y = Application.GetRealHeight(270),
                    Width = Application.GetRealWidth(600),
                    Height = Application.GetRealHeight(100)
                };
                dialog.AddChidren(FrameLayoutbass);
                Button btnbass = new Button()
                {
                    Width = Application.GetRealWidth(100),
                    Height = Application.GetRealHeight(100),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.Left,
                    TextAlignment = TextAlignment.Left,
                    TextID=R.MyInternationalizationString.bass,TextColor=SkinStyle.Current.MusicTextColor
                };
                FrameLayoutbass.AddChidren(btnbass);
                 Button btnCurrentbass = new Button()
                    {
                        Width =Application.GetRealWidth(90),Height=Application.GetRealHeight(100),X=Application.GetRealWidth(510),
                        Gravity = Gravity.Left,
                        TextAlignment = TextAlignment.Left,TextColor=SkinStyle.Current.MusicTextColor,Text="0db"
                    };
                    FrameLayoutbass.AddChidren(btnCurrentbass);   
                 HorizontalSeekBar bassSeekBar = new HorizontalSeekBar()
                 {
                    Width=Application.GetRealWidth(350),
                    Radius =(uint)Application.GetRealHeight(25),
                     X = Application.GetRealWidth(120),
                     ProgressColor =0xFFFFAE00,
                     ThumbRadius=11,
                     ThumbColor=SkinStyle.Current.HorizontalSeekBarThumbColor
                 };
                FrameLayoutbass.AddChidren(bassSeekBar);
                 // These use the same starting step and dB as treble but are held separately, so
                 // moving one slider never changes the other's state.
                 int bassit = 5;
                 int bassdb=0;
                 // Uses the same band table as the treble handler: progress 30, for example, lies
                 // in 26 to 35, giving step 3 and a "-2db" label.
                 bassSeekBar.ProgressChanged += (sender2, e2) =>
                 {
            if (0 <= e2 && e2 <= 8)
            {
                bassit=0;
                  bassdb=-5;
            }
            else if (8 < e2 && e2 <= 17)
            {
                bassit=1;
                 bassdb=-4;
            }
            else if (17 < e2 && e2 <= 26)
            {
                bassit=2;
                 bassdb=-3;
            }
            else if (26 < e2 && e2 <= 35)
            {
                bassit=3;
                  bassdb=-2;
            }
            else if (35 < e2 && e2 <= 44)
            {
                bassit=4;
                 bassdb=-1;
            }
            else if (44 < e2 && e2 <= 53)
            {
                bassit=5;
                 bassdb=0;
            }
            else if (53 < e2 && e2 <= 62)
            {
                bassit=6;
                  bassdb=1;
            }
            else if (62 < e2 && e2 <= 71)
            {
                bassit=7;
                 bassdb=2;
            }
            else if (71 < e2 && e2 <= 80)
            {
                bassit=8;
                bassdb=3;
            }
            else if (80 < e2 && e2 <= 89)
            {
                bassit=9;
                  bassdb=4;
            }
            else if (89 < e2 && e2 <= 100)
            {
                bassit=10;
                    bassdb=5;
            }
if(-5<=bassdb && bassdb<=-1)
{
btnCurrentbass.Text=bassdb.ToString()+"db";
}else if(1<=bassdb && bassdb<=5){
btnCurrentbass.Text="+"+bassdb.ToString()+"db";
}else{
    btnCurrentbass.Text="0db";
}
                         // The bass step is sent as "MCU+PAS+EQSet:bass:<step>&" through the same
                         // send path, so it can abort an unfinished treble send.
                         send(a31.IPAddress,string.Format("MCU+PAS+EQSet:bass:{0}&",bassit));
                 
                 };

// The read runs on a worker thread, so the dialog stays usable while the player is slow; each
// read can wait up to the 1000 ms receive timeout before the dialog is filled in on the main
// thread. A null result leaves both labels at "0db" and the sliders at their defaults.
Task.Run(()=>{
// Asks the player for both band steps. The result is null when the connection fails or no reply
// bytes arrive.
string result=EqGetSend(a31.IPAddress,"MCU+PAS+EQGet&");
Application.RunOnMainThread(()=>{
if(result!=null){
    try
    {
        // The reply is expected as the treble item, then '&', then the bass item. For
        // "MCU+PAS+EQ:treble:7&MCU+PAS+EQ:bass:3", stripping the prefixes leaves 7 and 3. A
        // missing second item or a non-number throws, and the empty catch below swallows it.
        var results= result.Split('&');
 int trenumber=int.Parse(results[0].Replace("MCU+PAS+EQ:treble:",""));
// equpdate(7) gives "66_2", meaning slider position 66 and +2 dB, so the label reads "+2db".
var tre=equpdate(trenumber);

if(tre!=null){
    var trelist=tre.Split('_');
if(trelist!=null){
    int itre=int.Parse(trelist[0]);
    int dbtre=int.Parse(trelist[1]);
     if(-5<=dbtre && dbtre<=-1)
{
btnCurrentTreble.Text=dbtre.ToString()+"db";
}else if(1<=dbtre && dbtre<=5){
btnCurrentTreble.Text="+"+dbtre.ToString()+"db";
}else{
    btnCurrentTreble.Text="0db";
}
    // Position 66 lies in the 62 to 71 band, which the slider handler maps back to step 7. Each
    // position equpdate returns falls back into the band for the step it came from.
    trebleSeekBar.Progress =itre;
}
}
// Bass is parsed only after treble has been applied, so a bad bass item still leaves the treble
// values on screen. For example, step 3 gives "30_-2", a "-2db" label and the slider at 30.
int bassnumber=int.Parse(results[1].Replace("MCU+PAS+EQ:bass:",""));
var bass=equpdate(bassnumber);
if(bass!=null){
    var basslist=bass.Split('_');
    if(basslist!=null){
        int ibass=int.Parse(basslist[0]);
        int dbbass=int.Parse(basslist[1]);
     if(-5<=dbbass && dbbass<=-1)
{
btnCurrentbass.Text=dbbass.ToString()+"db";
}else if(1<=dbbass && dbbass<=5){
btnCurrentbass.Text="+"+dbbass.ToString()+"db";
}else{
    btnCurrentbass.Text="0db";
}
        bassSeekBar.Progress=ibass;
    }

}
}catch{}
}
});
});
            });
            equalRowLayout.MouseUpEventHandler+=equalClickListener;
            equalTitle.MouseUpEventHandler+=equalClickListener;
            equalNext.MouseUpEventHandler+=equalClickListener;
            
 var speakerRowLayout= new RowLayout()
            {
                Height=Application.GetRealHeight(100),
                LineColor=SkinStyle.Current.MusicRowLayoutLineColor              
            };
            verticaScrolViewLayout.AddChidren(speakerRowLayout);
            Button speakerTitle=new Button()
            {
                Height=Application.GetRealHeight(100),
                X=Application.GetRealWidth(30),
                TextAlignment=TextAlignment.Left,
                TextID=R.MyInternationalizationString.speakerinfo,
                Width=Application.GetRealWidth(350),
                TextColor=SkinStyle.Current.MusicTextColor
            };
            speakerRowLayout.AddChidren(speakerTitle);
            Button speakerNext=new Button()
            {
                Width=Application.GetRealWidth(87),
                Height=Application.GetRealHeight(100),
                UnSelectedImagePath="MusicIcon/Next.png",
                SelectedImagePath="MusicIcon/NextSelecte.png",
                X=Application.GetRealWidth(550)
            };
            speakerRowLayout.AddChidren(speakerNext);
            // Follows the same loading-then-main-thread pattern as the player row, but opens
            // A31DeviceArgument for this player.
            var speakerListener=new EventHandler<MouseEventArgs>((sender,e)=>{
                 Shared.SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                Task.Run(()=>{
                    Application.RunOnMainThread(()=>{
                         Shared.SimpleControl.MainPage.Loading.Hide();
                        var pc=new A31DeviceArgument();
                        Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(pc);
                        pc.Show(a31);
                    });          
                });
            });
            speakerRowLayout.MouseUpEventHandler+= speakerListener;
            speakerTitle.MouseUpEventHandler+=speakerListener;
            speakerNext.MouseUpEventHandler+=speakerListener;

// A row showing the player's address, with the fixed title "IP :" and the address text at X 130.
var ipRowLayout= new RowLayout()
            {
                Height=Application.GetRealHeight(100),
                LineColor=SkinStyle.Current.MusicRowLayoutLineColor              
            };
            Button ipTitle=new Button()
            {
                Height=Application.GetRealHeight(100),
                X=Application.GetRealWidth(30),
                TextAlignment=TextAlignment.Left,
                 Width=Application.GetRealWidth(200),
               Text="IP :",
                TextColor=SkinStyle.Current.MusicTextColor
            };
            ipRowLayout.AddChidren(ipTitle);
            Button ipName=new Button()
            {
                Height=Application.GetRealHeight(100),
                X=Application.GetRealWidth(130),
                TextAlignment=TextAlignment.Left,
                Text=a31.IPAddress,
                TextColor=SkinStyle.Current.MusicTextColor
            };
            ipRowLayout.AddChidren(ipName);

         }

       /// <summary>
       /// The latest send worker, shared by every send call; each new call aborts it first. The
       /// worker clears this field only after a successful write, so after a failure it still
       /// refers to the finished thread.
       /// </summary>
       Thread thread;

        /// <summary>
        /// Sends a fire-and-forget command to the player on TCP port 8899. The caller gets no
        /// result: parse, connect and write errors are all swallowed, and the socket is closed in
        /// finally either way.
        /// </summary>
        private void send(string ip, string message)
        {
            if (thread != null)
            {
                // Runtimes without Thread.Abort throw PlatformNotSupportedException. Catching it
                // lets the new send go ahead while the older one keeps running alongside it.
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }

            thread = new Thread(() =>
            {
                var tcp = new System.Net.Sockets.TcpClient();
                try
                {
                    // ReceiveTimeout affects reads only, and this path never reads, so the setting
                    // does not bound the connect or the write.
                    tcp.ReceiveTimeout = 1000;
                    tcp.Connect(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), 8899));
                    var data = Encoding.UTF8.GetBytes(message);
                    // The frame is a 20-byte header followed by the UTF-8 payload. Header bytes
                    // not set below stay 0 from array creation.
                    var buffer = new byte[20 + data.Length];
                    // This fixed four-byte prefix is repeated unchanged in EqGetSend.
                    buffer[0] = 0x18;
                    buffer[1] = 0x96;
                    buffer[2] = 0x18;
                    buffer[3] = 0x20;
                    // The payload length is stored least significant byte first. A 300-byte
                    // payload, for example, puts 44 and 1 in bytes 4 and 5 and 0 in bytes 6 and 7.
                    buffer[4] = (byte)(data.Length & 0xFF);
                    buffer[5] = (byte)((data.Length & 0xFF00) >> 8);
                    buffer[6] = (byte)((data.Length & 0xFF0000) >> 16);
                    buffer[7] = (byte)((data.Length & 0xFF000000) >> 24);
                    // Bytes 8 to 11 carry the payload checksum in the same byte order as the
                    // length.
                    var checkSum = getCheckSum(data);
                    buffer[8] = (byte)(checkSum & 0xFF);
                    buffer[9] = (byte)((checkSum & 0xFF00) >> 8);
                    buffer[10] = (byte)((checkSum & 0xFF0000) >> 16);
                    buffer[11] = (byte)((checkSum & 0xFF000000) >> 24);
                    // Byte 16 is set to a fixed value, while bytes 12 to 15 and 17 to 19 stay 0.
                    buffer[16] = 0x08;
                    Array.Copy(data, 0, buffer, 20, data.Length);
                    tcp.GetStream().Write(buffer, 0, buffer.Length);
                    tcp.GetStream().Flush();
                    thread = null;
                }
                catch
                {
                }
                finally
                {
                    tcp.Close();
                }
            });
            thread.Start();
        }


 /// <summary>
 /// Sends one command and reads the reply synchronously on the calling thread. It blocks until the
 /// player closes the connection or a read waits past 1000 ms. The framing matches send byte for
 /// byte.
 /// </summary>
 private string EqGetSend(string ip, string message)
        {
            var tcp = new System.Net.Sockets.TcpClient();
            List<byte> data = null;
            try
            {
                tcp.ReceiveTimeout = 1000;
                tcp.Connect(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), 8899));
                var data1 = Encoding.UTF8.GetBytes(message);
                var buffer = new byte[20 + data1.Length];
                buffer[0] = 0x18;
                buffer[1] = 0x96;
                buffer[2] = 0x18;
                buffer[3] = 0x20;
                buffer[4] = (byte)(data1.Length & 0xFF);
                buffer[5] = (byte)((data1.Length & 0xFF00) >> 8);
                buffer[6] = (byte)((data1.Length & 0xFF0000) >> 16);
                buffer[7] = (byte)((data1.Length & 0xFF000000) >> 24);
                var checkSum = getCheckSum(data1);
                buffer[8] = (byte)(checkSum & 0xFF);
                buffer[9] = (byte)((checkSum & 0xFF00) >> 8);
                buffer[10] = (byte)((checkSum & 0xFF0000) >> 16);
                buffer[11] = (byte)((checkSum & 0xFF000000) >> 24);
                buffer[16] = 0x08;
                Array.Copy(data1, 0, buffer, 20, data1.Length);
                tcp.GetStream().Write(buffer, 0, buffer.Length);
                tcp.GetStream().Flush();
                int len = 0;

                // Reads up to 100 bytes at a time and keeps only the bytes from index 20 on in
                // each chunk, so a chunk of 20 bytes or fewer adds nothing. For example, a single
                // 58-byte read keeps bytes 20 to 57, which is 38 bytes of text.
                byte[] lenbuffer = new byte[100];

                // Read returns 0 when the player closes its side, which ends the loop normally. A
                // read that waits past ReceiveTimeout throws instead and lands in the catch.
                while ((len = tcp.GetStream().Read(lenbuffer, 0, lenbuffer.Length)) > 0)
                {
                    // The list is created on the first chunk, so it stays null if the very first
                    // read returns 0.
                    if (data == null)
                    {
                        data = new List<byte>();
                    }
                    for (int i = 20; i < len; i++)
                    {
                        data.Add(lenbuffer[i]);
                    }
                 
                }
                // After a normal close, the text is returned as received, with any trailing '&'
                // kept. If nothing arrived, data is null, ToArray throws, and the catch returns
                // null.
                return Encoding.UTF8.GetString(data.ToArray());
            }
            catch
            {

                // After a timeout or other error, whatever was collected is still returned, with
                // trailing '&' trimmed. Null means nothing was read, which includes a failed
                // connect.
                if (data == null)
                {
                    return null;
                }
                return Encoding.UTF8.GetString(data.ToArray()).TrimEnd('&');
            }
            finally
            {
                // Close is wrapped so that an exception while closing can't replace the value
                // already being returned.
                try
                {
                    tcp.Close();
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// A plain sum of all payload bytes, where uint arithmetic wraps past 4294967295 in the
        /// default unchecked context and an empty payload gives 0. For example, bytes 1, 2 and 3
        /// give 6, written into the header as 6, 0, 0, 0.
        /// </summary>
        uint getCheckSum(byte[] buffer)
        {
            uint check = 0;
            for (int i = 0; i < buffer.Length; i++)
            {
                check += buffer[i];
            }
            return check;
        }

/// <summary>
/// Maps a 0 to 100 value to a step using the same bands as the slider handlers, then sends
/// "MCU+PAS+EQSet:&lt;str&gt;:&lt;step&gt;&amp;" for the band named by str. Values outside 0 to 100
/// send step 5. If Show hasn't run, a31 is null and the access throws NullReferenceException before
/// send is reached.
/// </summary>
void init(int val , string str )
 {
                    int treble=5;
if (0 <= val && val <= 8)
            {
                treble=0;
            }
            else if (8 < val && val <= 17)
            {
                treble=1;
            }
            else if (17 < val && val <= 26)
            {
                treble=2;
            }
            else if (26 < val && val <= 35)
            {
                treble=3;
            }
            else if (35 < val && val <= 44)
            {
                treble=4;
            }
            else if (44 < val && val <= 53)
            {
                treble=5;
            }
            else if (53 < val && val <= 62)
            {
                treble=6;
            }
            else if (62 < val && val <= 71)
            {
                treble=7;
            }
            else if (71 < val && val <= 80)
            {
                treble=8;
            }
            else if (80 < val && val <= 89)
            {
                treble=9;
            }
            else if (89 < val && val <= 100)
            {
                treble=10;
            }
send(a31.IPAddress,string.Format("MCU+PAS+EQSet:{0}:{1}&",str,treble));
 
}

/// <summary>
/// Reverses the slider mapping by turning a step from the player into "position_dB": 0 gives "0_-5"
/// and 10 gives "100_5". Any other number falls through to the default "50_0", the middle position
/// at 0 dB.
/// </summary>
string equpdate(int n)
    {
        int s=50;
        int db=0;
        if(n==0)
            {
                s = 0;
                  db=-5;
            }
            else if(n==1)
            {
                s =12;
                  db=-4;
            }
            else if(n==2)
            {
                s =21;
             db=-3;
            }
            else if(n==3)
            {
                s =30;
                db=-2;
            }
            else if(n==4)
            {
                // The positions are not evenly spaced, but each one lies inside the band that maps
                // back to the same step; 40, for example, is in 35 to 44, which is step 4.
                s =40;
                db=-1;
            }
            else if( n == 5)
            {
                s=50;
                db=0;
            }
            else if(n==6)
            {
                s =57;
                 db=1;
            }
            else if(n==7)
            {
                s =66;
      db=2;
            }
            else if(n==8)
            {
                s =76;
                db=3;
            }
            else if( n == 9)
            {
                s =85;
           db=4;
            }
            else if(n==10)
            {
                s =100;
           db=5;
            }
        
        // The parts are joined with '_', so the caller's Split('_') finds the position at index 0
        // and the dB value at index 1. A negative dB keeps its '-' sign without clashing with the
        // separator.
        return s.ToString()+"_"+db.ToString();
    }

    }
}
