/*
 * Builds a static help page with three parts: a title bar holding a back button and a logo, a
 * contact block with fixed text, and an FAQ heading over a thin divider. The constructor only sets
 * the background colour. Nothing is shown until ShowPage runs, and it places every control in
 * design units converted by Application.GetRealWidth and GetRealHeight.
 */
using Shared.SimpleControl.R;
namespace Shared.SimpleControl
{
    namespace Phone
    {
        public class HelpView : FrameLayout
        {
            public HelpView()
            {
                this.BackgroundColor = SkinStyle.Current.MainColor;
            }

            /// <summary>
            /// The title bar starts at 36 and is 90 tall, so it ends at 126, which is where the
            /// contact block begins.
            /// </summary>
            public void ShowPage()
            {
                var titleView = new FrameLayout()
                {
                    Y = Application.GetRealHeight(36),
                    Height = Application.GetRealHeight(90),
                    Width = Application.GetRealWidth(640),
                };
                this.AddChidren(titleView);
                var titleName = new Button()
                {
                    TextAlignment = TextAlignment.Center,
                    TextID = MyInternationalizationString.Help,
                    TextColor = SkinStyle.Current.TextColor1,
                    TextSize = 19,
                };
                titleView.AddChidren(titleName);
                var backButton = new Button()
                {
                    Height = Application.GetRealHeight(100),
                    Width = Application.GetRealWidth(85),
                    UnSelectedImagePath = "Item/Back.png",
                    SelectedImagePath = "Item/BackSelected.png",
                };
                titleView.AddChidren(backButton);
                // Going back relies on this view having a PageLayout as its parent; lowering
                // PageIndex by one shows the page before this one.
                backButton.MouseUpEventHandler += (sender, e) =>
                {
                    var currentParent = this.Parent as PageLayout;
                    currentParent.PageIndex--;
                };
                // The logo sits flush with the right edge of the 640-wide title bar, because 486
                // plus its 154 width is exactly 640.
                var logo = new Button()
                {
                    Width = Application.GetRealWidth(154),
                    Height = Application.GetRealHeight(90),
                    X = Application.GetRealWidth(486),
                    UnSelectedImagePath = MainPage.LogoString,
                };
                titleView.AddChidren(logo);
                // The contact block is 160 tall and holds three left-aligned text rows at 0, 50
                // and 110. The last row is 50 tall, so it ends at 160, the bottom of the block.
                var initConten = new FrameLayout()
                {
                    Y = Application.GetRealHeight(126),
                    Height = Application.GetRealHeight(160),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                };
                this.AddChidren(initConten);
              var contactTitle = new Button{X=Application.GetRealWidth(30),Y=Application.GetRealHeight(0),Width=Application.GetRealWidth(500),Height=Application.GetRealHeight(60),TextColor=SkinStyle.Current.TextColor1,Text= "Contact Details",
            TextSize=18,
			TextAlignment=TextAlignment.MiddleLeft		
            };
            initConten.AddChidren(contactTitle);
            var phoneLabel = new Button{X=Application.GetRealWidth(30),Y=Application.GetRealHeight(50),Width=Application.GetRealWidth(500),Height=Application.GetRealHeight(60),TextColor=SkinStyle.Current.TextColor1,Text="Phone Number:5550100100",
			TextAlignment=TextAlignment.MiddleLeft
            };
			    initConten.AddChidren(phoneLabel);
            var emailLabel = new Button{X=Application.GetRealWidth(30),Y=Application.GetRealHeight(110),Width=Application.GetRealWidth(500),Height=Application.GetRealHeight(50),TextColor=SkinStyle.Current.TextColor1,Text="E-mail ID: support@example.com",
			TextAlignment=TextAlignment.MiddleLeft
            };
			    initConten.AddChidren(emailLabel);
              // The FAQ heading is placed 20 units below the contact block's Bottom, so it moves
              // down or up with any change to that block's position or height.
              var faqTitle=new Button{Height=Application.GetRealHeight(100),Text="FAQ",
                TextSize=18,
                TextColor=SkinStyle.Current.TextColor1,
                BackgroundColor=SkinStyle.Current.ViewColor,
                Y=initConten.Bottom+Application.GetRealHeight(20)};
                this.AddChidren(faqTitle);
                  // The divider's height is a raw 1 rather than a converted value, so it stays one
                  // unit thin on every screen. It starts at the heading's Bottom, directly under
                  // it.
                  var faqLine=new Button{BackgroundColor=SkinStyle.Current.Black50Transparent,Height=1,Y=faqTitle.Bottom};
                this.AddChidren(faqLine);
               
            }
        }
    }
}
