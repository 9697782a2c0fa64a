/*
 * Tests the Specials, About Us and Settings screens: the new badge, external links, force logout,
 * clearing data and deleting an account with a texted code. Several tests open a second
 * PhoneSession on the first one's DataDir to check what is kept after a restart.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace talreZa.Commerce.Mobile.App.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// With Multiline, ^ and $ match at each line, so the badge counts only when "new" stands
        /// alone on a line, with only whitespace around it.
        /// </summary>
        private static bool HasNewBadge(string screen) => Regex.IsMatch(screen, @"^\s*new\s*$", RegexOptions.Multiline);

        [Fact]
        public void SpecialsCarryTheNewBadgeUntilOpenedAndOpenLinksInTheBrowser()
        {
            var server = PhoneSession.StartServer();
            using (var phone = new PhoneSession(server))
            {
                Assert.True(HasNewBadge(phone.Screen));
                var specials = phone.Do("tap Specials");
                Assert.Contains("Summer Special", specials);
                Assert.False(HasNewBadge(specials));
                Assert.Contains("OPENED https://www.talreza.example/specials", phone.Do("open See all specials"));
                // The second session reads the same data folder, so the badge staying off shows
                // that the opened state is stored in device data.
                using var again = new PhoneSession(server, phone.DataDir);
                Assert.False(HasNewBadge(again.Screen));
            }
        }

        [Fact]
        public void AboutUsShowsTheServersPageAndOpensLinksInTheBrowser()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            Assert.Contains("talreZa Cafe, 1 Harbour Street", phone.Do("tap About Us"));
            Assert.Contains("OPENED https://www.talreza.example/about", phone.Do("open More about us"));
        }

        [Fact]
        public void ForceLogoutLogsTheCustomerOutAndShowsTheVersion()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            Assert.Contains("v1.0.10", phone.Do("tap Settings"));
            Assert.Contains("(Are you an Existing Customer?)", phone.Do("tap ButtonForceLogout"));
            // Force logout also clears LoggedIn for customer 1 on the server.
            Assert.False(server.Data.Customers.Find(c => c.Id == 1).LoggedIn);
            using var again = new PhoneSession(server, phone.DataDir);
            Assert.Contains("(Are you an Existing Customer?)", again.Screen);
        }

        [Fact]
        public void ClearDataAsksFirstAndClearsOnYes()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            phone.Do("tap Settings");
            Assert.Contains("Are you sure you want to clear your data?", phone.Do("tap ButtonClearData"));
            // Answering No keeps the Settings screen in place.
            Assert.Contains("(Force Logout)", phone.Do("tap No"));
            phone.Do("tap ButtonClearData");
            Assert.Contains("(Are you an Existing Customer?)", phone.Do("tap Yes"));
            using var again = new PhoneSession(server, phone.DataDir);
            Assert.Contains("(Are you an Existing Customer?)", again.Screen);
        }

        [Fact]
        public void DeleteAccountRefusesAWrongCodeThenDeletesTheCustomer()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            phone.Do("tap Settings");
            Assert.Contains("Are you sure you want your account to be deleted?", phone.Do("tap ButtonDeleteAccount"));
            Assert.Contains("mobile number ending in 678", phone.Do("tap Confirm"));
            phone.Do("enter PINCodeDeleteAccount 000000");
            Assert.Contains("ALERT Delete Account: The code you entered is incorrect.", phone.Do("tap Proceed"));
            phone.Do("answer OK");
            phone.Do("tap ButtonDeleteAccount");
            phone.Do("tap Confirm");
            // FindLast takes the newest message sent to the mobile number, the one from the second
            // request. The code is its first run of six digits.
            var code = Regex.Match(server.Outbox.FindLast(m => m.To == "0412345678").Text, @"\d{6}").Value;
            phone.Do("enter PINCodeDeleteAccount " + code);
            Assert.Contains("Your account has been deleted.", phone.Do("tap Proceed"));
            phone.Do("answer OK");
            phone.Do("tap ExistingCustomer");
            phone.Do("enter FirstName Jane");
            phone.Do("enter LastName Citizen");
            phone.Do("enter MobileNumber 0412345678");
            // After deletion, logging in with the same details must fail.
            Assert.Contains("could not find you with the details supplied", phone.Do("tap Login"));
        }
    }
}
