using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>Jobs 1-9: the account and the homes, from the login screen on.</summary>
	public class AccountTests : JobTest
	{
		[Fact] // jobs 3 and 1: register by mail, then log in (a wrong password first)
		public void RegisterThenLogIn() => Run(p =>
		{
			p.Tap("Register");
			p.Type("Account", "ann@example.com");
			p.Type("Password", "secret1");
			p.Type("Repeat password", "secret1");
			p.Tap("OK");
			Assert.True(p.Sees("Log in"));
			Assert.NotNull(p.Cloud.Store.AccountByName("ann@example.com"));

			p.Type("Please enter password", "wrong12");
			p.Tap("Log in");
			Assert.True(p.Sees("The password is incorrect."));
			p.Tap("Close");
			p.Type("Please enter password", "secret1");
			p.Tap("Log in");
			p.Tap("Close"); // the registration's alert, under the login screen until now
			Assert.True(p.Sees("Category"));
		});
	}
}
