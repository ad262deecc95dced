using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>The cloud's refusals, as the screens show them: a wrong SMS code, an unknown
	/// sub-account, a gateway bound to another account's home.</summary>
	public class CloudRefusalTests : PhoneTest
	{
		[Fact]
		public void CloudRefusals() => Run(p =>
		{
			p.SignUp("own@example.com", "first1");
			p.Tap("Settings");
			p.Tap("House list");
			p.AddHome("Flat", "0A1B2C3D4E5F6071");
			p.Tap("Item/Back.png");
			p.Tap("Account");
			p.Tap("Log out");
			p.Tap("Yes");

			p.Tap("Register");
			p.Tap("Mobile registration");
			p.Type("Phone number", "13900001111");
			p.Tap("Next");
			var code = p.Printed("\\[sms\\] to 13900001111: your verification code is (\\d+)");
			// The wrong code always differs from the one sent: a sent 000000 gets 111111, and any
			// other code gets 000000.
			p.Type("Mobile verification code", code == "000000" ? "111111" : "000000");
			p.Tap("Next");
			Assert.True(p.Sees("The verification code is wrong or has expired."));
			p.Tap("Close");
			p.Type("Mobile verification code", code);
			p.Tap("Next");
			p.Type("Password", "second2");
			p.Type("Confirm password", "second2");
			p.Tap("Confirm");
			p.Tap("Close");
			p.Tap("Log in");
			p.Tap("Settings");
			p.Tap("House list");
			p.Tap("Increase the area");
			p.Type("Residence name", "Mine");
			p.Type("Gateway MAC", "0A1B2C3D4E5F6071");
			p.Tap("SAVE");
			// The MAC bound to "Flat" by the first account is refused, and the message names that
			// account.
			Assert.True(p.Sees("Gateway is bound: own@example.com"));
			p.Tap("Close");
			p.AddHome("Mine", "1122334455667788");
			p.Tap("Item/Back.png");
			p.Tap("Account");
			p.Tap("Sub-account");
			p.Tap("Mine");
			p.Tap("Item/+.png");
			p.Type("Account", "nobody@example.com");
			p.Tap("SAVE");
			Assert.True(p.Sees("The invited account does not exist"));
			Assert.Empty(p.Cloud.Store.Data.Homes.Single(h => h.Name == "Mine").SubAccountIds);
		});
	}
}
