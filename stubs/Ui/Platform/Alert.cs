// Stand-in for the UI framework's alert box: a title, a message and one or two buttons, shown on
// top of everything (Application.Overlays) from Show until a button is pressed. The first button
// answers false, the second true, through ResultEventHandler.
namespace Shared
{
	public class Alert
	{
		readonly string title, message, cancelText, confirmText;
		AlertView view;

		/// <summary>Called with the alert and the answer when a button closes it.</summary>
		public System.Action<Alert, bool> ResultEventHandler;

		public Alert (string title, string message, string cancel) : this (title, message, cancel, null)
		{
		}

		public Alert (string title, string message, string cancel, string confirm)
		{
			this.title = title;
			this.message = message;
			cancelText = cancel;
			confirmText = confirm;
		}

		public void Show ()
		{
			if (view != null)
				return;
			view = new AlertView { Alert = this, BackgroundColor = 0x80000000 };
			var box = new FrameLayout {
				Width = Application.GetRealWidth (520),
				Height = Application.GetRealHeight (360),
				Gravity = Gravity.Center,
				BackgroundColor = 0xffffffff,
				Radius = 10,
			};
			view.AddChidren (box);
			box.AddChidren (new Button { Height = Application.GetRealHeight (80), Text = title ?? "" });
			box.AddChidren (new Button {
				Y = Application.GetRealHeight (80),
				Height = Application.GetRealHeight (180),
				Text = message ?? "",
				IsMoreLines = true,
			});
			int buttons = confirmText == null ? 1 : 2;
			var cancel = new Button {
				Y = Application.GetRealHeight (260),
				Width = box.Width / buttons,
				Height = Application.GetRealHeight (100),
				Text = cancelText ?? "",
			};
			box.AddChidren (cancel);
			cancel.MouseUpEventHandler += (sender, e) => Answer (false);
			if (confirmText != null) {
				var confirm = new Button {
					X = box.Width / 2,
					Y = cancel.Y,
					Width = box.Width - box.Width / 2,
					Height = cancel.Height,
					Text = confirmText,
				};
				box.AddChidren (confirm);
				confirm.MouseUpEventHandler += (sender, e) => Answer (true);
			}
			Application.ShowOverlay (view);
		}

		void Answer (bool result)
		{
			if (view == null)
				return;
			Application.CloseOverlay (view);
			view = null;
			ResultEventHandler?.Invoke (this, result);
		}

		/// <summary>The alert's full-screen view; closing it (the back key) is the first button.</summary>
		internal class AlertView : FrameLayout
		{
			public Alert Alert;

			public override void Close ()
			{
				Alert.Answer (false);
			}
		}
	}
}
