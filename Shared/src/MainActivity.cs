// The app's start: the activity Android creates first. It builds the root frame, reads the saved settings,
// and starts the app (MainPage.Show), the video-intercom bridge and the choice of local or remote link.
using Android.OS;
using Shared;
using Shared.SimpleControl;

public class MainActivity : BaseActivity
{
	protected override void OnCreate(Bundle savedInstanceState)
	{
		// Video.Start hooks BaseActivity creation, so it runs before base.OnCreate.
		com.calrabex.global.Video.Start();
		base.OnCreate(savedInstanceState);
		Application.MainPage = new FrameLayout();
		if (!string.IsNullOrEmpty(UserConfig.Instance.SetLanguage))
		{
			Language.CurrentLanguage = UserConfig.Instance.SetLanguage;
		}
		UserConfig.Instance.tokenID = CN.Jpush.Android.Api.JPushInterface.GetRegistrationID(this);
		UserConfig.Instance.phoneName = Build.Model;
		MainPage.Show();
		EquipmentPublicClass.CheckLinkRemote(com.renveto.on.NetworkUtils.CheckConnectedMode(), true);
	}
}
