/*
 * Drives the app end to end against a server from PhoneSession.StartServer. Each test types into
 * and taps controls by name through PhoneSession.Do and checks the screen text that Do returns, or
 * that Screen holds. The tests cover sign-up, the terms text, login and PIN entry. PINs sent by
 * SMS are read back from the server's Outbox rather than typed from memory. Screen lines starting
 * with ALERT stand for open dialogs, and the tests dismiss each one with "answer OK" before going
 * on.
 */
using System.Linq;
using System.Text.RegularExpressions;
using talreZa.Commerce.Server;
using Xunit;

namespace talreZa.Commerce.Mobile.App.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Finds the newest outbox message addressed to the mobile and returns its first run of
        /// four digits; for a text such as "Your PIN is 5678" that gives "5678". Last throws when
        /// nothing was sent to that number, and Value is empty when the text holds no four-digit
        /// run.
        /// </summary>
        internal static string LastPin(ServerHost server, string mobile)
        {
            var message = server.Outbox.Last(m => m.To == mobile);
            return Regex.Match(message.Text, @"\d{4}").Value;
        }

        /// <summary>
        /// Fills in the login form and then the PIN screen in one go; an empty pin enters nothing
        /// after "PINCode ", which one test uses to provoke the empty-PIN alert.
        /// </summary>
        internal static void LogIn(PhoneSession phone, string first, string last, string mobile, string pin)
        {
            phone.Do("tap ExistingCustomer");
            phone.Do($"enter FirstName {first}");
            phone.Do($"enter LastName {last}");
            phone.Do($"enter MobileNumber {mobile}");
            phone.Do("tap Login");
            phone.Do($"enter PINCode {pin}");
            phone.Do("tap SubmitButton");
        }

        [Fact]
        public void SignsUpWithThePinSentBySmsAndStaysLoggedInAfterARestart()
        {
            var server = PhoneSession.StartServer();
            string dataDir;
            using (var phone = new PhoneSession(server))
            {
                // The data directory is kept so that the second session below starts on the same
                // stored app data.
                dataDir = phone.DataDir;
                phone.Do("tap NewCustomer");
                phone.Do("enter FirstName Ann");
                phone.Do("enter LastName Lee");
                phone.Do("enter MobileNumber 0400111222");
                phone.Do("enter Email ann@example.com");
                Assert.Contains("We have just sent you a PIN via SMS", phone.Do("tap SignUpButton"));
                phone.Do("enter PINCode " + LastPin(server, "0400111222"));
                var customer = phone.Do("tap SubmitButton");
                Assert.Contains("Your Loyalty Points:", customer);
                Assert.Contains("Ann Lee", customer);
            }
            // This session performs no login steps, so finding the name on its first screen shows
            // that the first session's login was restored from dataDir.
            using (var again = new PhoneSession(server, dataDir))
            {
                Assert.Contains("Ann Lee", again.Screen);
            }
        }

        [Fact]
        public void SignUpRefusesAMissingFieldAndARegisteredMobile()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            phone.Do("tap NewCustomer");
            phone.Do("enter FirstName Jane");
            // Only FirstName has been entered here, so sign-up stops at this alert, and it is
            // dismissed before the remaining fields are filled.
            Assert.Contains("ALERT Registration: Please complete your details", phone.Do("tap SignUpButton"));
            phone.Do("answer OK");
            phone.Do("enter LastName Citizen");
            phone.Do("enter MobileNumber 0412345678");
            phone.Do("enter Email jane@example.com");
            // The started server already has 0412345678 registered; the login test uses the same
            // number for Jane Citizen.
            Assert.Contains("This mobile number is already registered.", phone.Do("tap SignUpButton"));
        }

        [Fact]
        public void SignUpShowsTheServersTermsAndConditions()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            phone.Do("tap NewCustomer");
            Assert.Contains("Points are earned at one point per dollar spent", phone.Do("tap Terms & Conditions"));
            // After Close, the terms text is no longer on screen.
            Assert.DoesNotContain("Points are earned", phone.Do("tap Close"));
        }

        [Fact]
        public void LogsInAnExistingCustomerWithThePin()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            // The started server already knows this customer, with PIN 1234 and 250 loyalty
            // points.
            LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            Assert.Contains("250 #LoyaltyPoint", phone.Screen);
            Assert.Contains("Jane Citizen", phone.Screen);
        }

        [Fact]
        public void LogInRefusesAMissingFieldAndAnUnknownCustomer()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            phone.Do("tap ExistingCustomer");
            Assert.Contains("ALERT Login: Please input your login details", phone.Do("tap Login"));
            phone.Do("answer OK");
            phone.Do("enter FirstName Nobody");
            phone.Do("enter LastName Known");
            phone.Do("enter MobileNumber 0499000000");
            Assert.Contains("could not find you with the details supplied", phone.Do("tap Login"));
        }

        [Fact]
        public void AccessCodeRefusesAnEmptyOrWrongPinAndSendsItAgain()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            // Logging in with an empty PIN triggers the first alert checked below; the wrong PIN
            // 0000 triggers the second.
            LogIn(phone, "John", "Smith", "0498765432", string.Empty);
            Assert.Contains("ALERT Authentication PIN: Please input your PIN", phone.Screen);
            phone.Do("answer OK");
            phone.Do("enter PINCode 0000");
            Assert.Contains("The PIN you entered is incorrect.", phone.Do("tap SubmitButton"));
            phone.Do("answer OK");
            Assert.Contains("Your PIN has been sent to your mobile number.", phone.Do("tap Forgot your PIN"));
            // The resent PIN is read from the outbox, and for this customer the server sends 5678.
            Assert.Equal("5678", LastPin(server, "0498765432"));
            phone.Do("answer OK");
            // With the server stopped, the next submit fails with a server-call alert, and
            // dismissing it brings up the Authentication PIN alert.
            server.StopAsync().Wait();
            phone.Do("enter PINCode 1111");
            Assert.Contains("ALERT Single Result Server call", phone.Do("tap SubmitButton"));
            Assert.Contains("ALERT Authentication PIN", phone.Do("answer OK"));
        }
    }
}
