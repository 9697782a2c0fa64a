/*
 * Checks the customer screens of the loyalty app: points, name, barcode, terms, online shop link,
 * benefits, purchase history with emailed receipts, and a session ended on the server. Each test
 * starts its own server and device process and logs in through AccountTests.LogIn where needed.
 */
using System.Linq;
using System.Net.Http;
using Xunit;

namespace talreZa.Commerce.Mobile.App.Tests
{
    public class CustomerTests
    {
        [Fact]
        public void ShowsPointsNameBarcodeTermsAndOpensTheShop()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            Assert.Contains("250 #LoyaltyPoint", phone.Screen);
            Assert.Contains("BARCODE 1", phone.Screen);
            Assert.Contains("Points are earned at one point per dollar spent", phone.Do("tap Terms & Conditions"));
            phone.Do("tap Close");
            Assert.Contains("OPENED https://shop.talreza.example/", phone.Do("tap Shop Online"));
        }

        [Fact]
        public void TheNextCustomerToLogInGetsTheirOwnBarcode()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            phone.Do("tap Settings");
            // Logging out through Settings keeps the same device data folder, so the barcode must
            // change to that of the second customer who logs in.
            phone.Do("tap ButtonForceLogout");
            AccountTests.LogIn(phone, "John", "Smith", "0498765432", "5678");
            Assert.Contains("John Smith", phone.Screen);
            Assert.Contains("BARCODE 2", phone.Screen);
        }

        [Fact]
        public void RefusesAnInvalidShopUrl()
        {
            // The URL has no scheme, and the app must show an alert instead of opening it.
            var server = PhoneSession.StartServer(s => s["ShopOnlineUrl"] = "shop.talreza");
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            Assert.Contains("ALERT Invalid Shop URL", phone.Do("tap Shop Online"));
        }

        [Fact]
        public void ShowsLoyaltyBenefitsLoggedOutAndLoggedIn()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            Assert.Contains("100 points buys a free coffee", phone.Do("tap LoyaltyBenefits"));
            phone.Do("tap Home");
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            Assert.Contains("100 points buys a free coffee", phone.Do("tap LoyaltyBenefits"));
        }

        [Fact]
        public void ListsPurchasesAndRefundsAndEmailsAReceipt()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            var history = phone.Do("tap View History");
            Assert.Contains("#1002", history);
            Assert.Contains("Purchase", history);
            Assert.Contains("Refund", history);
            Assert.Contains("Receipts/1002.txt", phone.Do("tap #1002"));
            // The field label contains a space, so it is quoted in the command.
            phone.Do("enter \"Enter Email\" not-an-address");
            Assert.Contains("Failed to send the Receipt", phone.Do("tap Send"));
            // server.Outbox records what the server sent, and the invalid address must not appear
            // in it.
            Assert.DoesNotContain(server.Outbox, m => m.To == "not-an-address");
            phone.Do("enter \"Enter Email\" jane@else.example");
            Assert.Contains("Your receipt has been sent to your email", phone.Do("tap Send"));
            // Single fails if there is not exactly one message to this address.
            Assert.Contains("$11.80", server.Outbox.Single(m => m.To == "jane@else.example").Text);
        }

        [Fact]
        public void AForcedOutCustomerIsAskedToLogInAgain()
        {
            var server = PhoneSession.StartServer();
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            // Ends customer 1's session by calling the server endpoint directly, outside the app.
            // The next tap that reaches the server must show the login-required alert.
            new HttpClient().GetStringAsync(server.BaseUrl + "/Plugins/Loyalty/ForceLogout?customerId=1").Wait();
            Assert.Contains("ALERT Login Required: Your session has expired. Please re-login.", phone.Do("tap Home"));
            Assert.Contains("(Are you an Existing Customer?)", phone.Do("answer OK"));
        }
    }
}
