using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	/// <summary>The account and the homes, from the login screen on.</summary>
	public class AccountTests : PhoneTest
	{
		/// <summary>What the app saved in its settings file (UserConfig).</summary>
		static JObject Saved() => JObject.Parse(File.ReadAllText(Path.Combine(System.Environment.GetEnvironmentVariable("HOME"), "Documents", "UserConfig")));

		[Fact] // register by mail, then log in (a wrong password first)
		public void RegisterThenLogIn() => Run(p =>
		{
			p.Tap("Register");
			p.Type("Account", "ann@example.com");
			p.Type("Password", "secret1");
			p.Type("Repeat password", "secret1");
			p.Tap("OK");
			p.Tap("Close"); // the registration's alert, above the login screen
			Assert.True(p.Sees("Log in"));
			Assert.NotNull(p.Cloud.Store.AccountByName("ann@example.com"));

			p.Type("Please enter password", "wrong12");
			p.Tap("Log in");
			Assert.True(p.Sees("The password is incorrect."));
			p.Tap("Close");
			p.Type("Please enter password", "secret1");
			p.Tap("Log in");
			Assert.True(p.Sees("Category"));
			Assert.Single(p.Cloud.Store.AccountByName("ann@example.com").RegIds);
		});

		[Fact] // forgot password by mail; the mailed password logs in
		public void ForgotPassword() => Run(p =>
		{
			p.SignUp("bob@example.com", "first1");
			p.Tap("Settings");
			p.Tap("Account");
			p.Tap("Log out");
			p.Tap("Yes");
			p.Tap("Forgot password");
			p.Type("Email address", "bob@example.com");
			p.Tap("Send");
			var mailed = p.Printed("to bob@example.com: your password was reset, the new password is (\\S+)");
			p.Tap("Close"); // the mail's alert, above the login screen
			p.Type("Please enter password", mailed);
			p.Tap("Log in");
			Assert.True(p.Sees("Category"));
		});

		[Fact] // change password; a wrong old one is refused
		public void ChangePassword() => Run(p =>
		{
			p.SignUp("cat@example.com", "first1");
			p.Tap("Settings");
			p.Tap("Account");
			p.Tap("Change password");
			p.Type("Please enter old password", "nope99");
			p.Type("Please set a new password", "second2");
			p.Type("Please confirm new password", "second2");
			p.Tap("SAVE");
			Assert.True(p.Sees("The old password is incorrect."));
			p.Tap("Close");
			p.Type("Please enter old password", "first1");
			p.Tap("SAVE");
			Assert.True(p.Sees("Password changed successfully"));
			Assert.Equal(CloudServer.Store.Md5("second2"), p.Cloud.Store.AccountByName("cat@example.com").PasswordMd5);
		});

		[Fact] // log out: the push id leaves the cloud, the login screen comes back
		public void LogOut() => Run(p =>
		{
			p.SignUp("dan@example.com", "first1");
			p.Tap("Settings");
			p.Tap("Account");
			p.Tap("Log out");
			p.Tap("Yes");
			Assert.True(p.Sees("Log in"));
			Assert.True(Phone.WaitFor(() => p.Cloud.Store.AccountByName("dan@example.com").RegIds.Count == 0));
		});

		[Fact] // skin and language, chosen in their dialogs, are kept
		public void LanguageAndSkin() => Run(p =>
		{
			p.SignUp("eve@example.com", "first1");
			p.Tap("Settings");
			p.Tap("Skin");
			p.Tap("White style");
			p.Tap("Confirm");
			Assert.Equal(1, (int)Saved()["SkinCode"]);
			p.Tap("Skin");
			Assert.Same(p.Find("White style").Parent, p.Find("Skin/Check.png").Parent);
			p.Tap("Confirm");
			p.Tap("Account");
			p.Tap("Language settings");
			p.Tap("Czech");
			p.Tap("Confirm");
			Assert.Equal("Czech", (string)Saved()["SetLanguage"]);
			Assert.True(p.Sees("Nastavení")); // the Settings tab, in Czech
		});

		[Fact] // homes added with their gateway MAC, switched, renamed, deleted
		public void Homes() => Run(p =>
		{
			p.SignUp("fay@example.com", "first1");
			p.Tap("Settings");
			p.Tap("House list");
			p.AddHome("Flat", "0A1B2C3D4E5F6071");
			p.AddHome("Villa", "1122334455667788");
			p.Tap("Villa");
			p.Tap("Change");
			p.Tap("Close");
			p.Tap("Flat");
			p.Type("Residence name", "Cottage");
			p.Type("Gateway MAC", "8877665544332211"); // another gateway for the home not in use
			p.Tap("SAVE");
			p.Tap("Close");
			p.Tap("Close"); // the name's alert and the gateway's
			Assert.True(Phone.WaitFor(() => p.Cloud.Store.Data.Homes.Any(h => h.Name == "Cottage" && h.Mac == "8877665544332211")));
			Assert.Equal("1122334455667788", (string)Saved()["GatewayMAC"]); // the current home keeps its own gateway
			Assert.Contains(p.Cloud.Store.Data.Homes, h => h.Name == "Cottage");
			p.SwipeRow("Cottage");
			p.Tap("Delete"); // only the home not in use has it
			p.Type("Delete the area", "first1");
			p.Tap("Confirm");
			Assert.True(p.Sees("Villa"));
			Assert.Equal("Villa", p.Cloud.Store.Data.Homes.Single().Name);
		});

		[Fact] // the account's server region, picked from the list
		public void Region() => Run(p =>
		{
			p.SignUp("ida@example.com", "first1");
			p.Tap("Settings");
			p.Tap("House list");
			p.AddHome("Flat", "0A1B2C3D4E5F6071");
			p.Tap("Flat");
			p.Tap("Change");
			p.Tap("Close");
			p.Tap("Item/Back.png");
			p.Tap("Account");
			p.Tap("Select server");
			p.Tap("Localhost");
			p.Type("Select server", "first1"); // an installer's password guards the switch
			p.Tap("Confirm");
			Assert.True(p.Sees("The password is wrong"));
			p.Tap("Close");
			p.Type("Select server", "<ADMIN_PASSWORD>"); // the one in the code
			p.Tap("Confirm");
			Assert.True(p.Sees("Server region selected"));
			Assert.Equal("2", p.Cloud.Store.AccountByName("ida@example.com").EmqServerId);
		});

		[Fact] // a sub-account invited to a home, listed, removed
		public void SubAccounts() => Run(p =>
		{
			p.SignUp("gus@example.com", "first1");
			p.Tap("Settings");
			p.Tap("Account");
			p.Tap("Log out");
			p.Tap("Yes");
			p.SignUp("hal@example.com", "first1");
			p.Tap("Settings");
			p.Tap("House list");
			p.AddHome("Flat", "0A1B2C3D4E5F6071");
			p.Tap("Item/Back.png");
			p.Tap("Account");
			p.Tap("Sub-account");
			p.Tap("Flat");
			p.Tap("Item/+.png");
			p.Type("Account", "gus@example.com");
			p.Tap("SAVE");
			p.Tap("Close");
			Assert.True(p.Sees("Account:   gus@example.com"));
			var gus = p.Cloud.Store.AccountByName("gus@example.com").Id;
			Assert.Equal(new[] { gus }, p.Cloud.Store.Data.Homes.Single().SubAccountIds);
			p.SwipeRow("Account:   gus@example.com");
			p.Tap("Delete");
			p.Tap("Confirm");
			Assert.True(Phone.WaitFor(() => p.Cloud.Store.Data.Homes.Single().SubAccountIds.Count == 0));
			Assert.True(p.Sees("Item/+.png"));
			Assert.False(p.Sees("Account:   gus@example.com", 1));
		});
	}
}
