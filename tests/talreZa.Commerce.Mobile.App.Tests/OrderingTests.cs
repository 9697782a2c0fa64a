/*
 * Covers Xpress ordering: browsing categories, product price and required choices, cart editing,
 * the Order tab count and session expiry. XpressServer turns on EnableXpressOrdering, and
 * LoggedInAtTheMenu logs Jane Citizen in and opens the Order tab; CheckoutTests uses both as its
 * starting point.
 */
using System.Net.Http;
using talreZa.Commerce.Server;
using Xunit;

namespace talreZa.Commerce.Mobile.App.Tests
{
    public class OrderingTests
    {
        /// <summary>
        /// Without this setting the app does not show the Order tab, as StartTests checks.
        /// </summary>
        internal static ServerHost XpressServer() => PhoneSession.StartServer(s => s["EnableXpressOrdering"] = true);

        internal static PhoneSession LoggedInAtTheMenu(ServerHost server)
        {
            var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            phone.Do("tap Order");
            return phone;
        }

        [Fact]
        public void BrowsesTheMenuOneCategoryOpenAtATimeButCannotAddWhenLoggedOut()
        {
            var server = XpressServer();
            using var phone = new PhoneSession(server);
            Assert.Contains("Coffee", phone.Do("tap Order"));
            var coffee = phone.Do("tap Coffee");
            Assert.Contains("Cappuccino", coffee);
            // Opening Food closes Coffee, so only one category's products are listed at a time.
            Assert.DoesNotContain("Banana Bread", coffee);
            var food = phone.Do("tap Food");
            Assert.Contains("Banana Bread", food);
            Assert.DoesNotContain("Cappuccino", food);
            var product = phone.Do("tap Banana Bread");
            Assert.Contains("Item Selection", product);
            // A logged-out customer can view a product, but the page has no Add to Cart button.
            Assert.DoesNotContain("(Add to Cart)", product);
        }

        [Fact]
        public void ShowsTheClosedMessageWhenTheServerHasNoItems()
        {
            var server = XpressServer();
            // Categories are cleared before the phone starts, so the Order tab finds no items and
            // shows the closed message.
            server.Data.Categories.Clear();
            using var phone = new PhoneSession(server);
            Assert.Contains("App ordering is currently closed.", phone.Do("tap Order"));
        }

        [Fact]
        public void TotalsTheProductAndRefusesAMissingRequiredChoice()
        {
            var server = XpressServer();
            using var phone = LoggedInAtTheMenu(server);
            phone.Do("tap Coffee");
            // Regular costs $4.50 and Large $5.50, so Large adds $1.00 to the price.
            Assert.Contains("$4.50", phone.Do("tap Flat White Regular"));
            Assert.Contains("Item Total\n$5.50", phone.Do("tap Flat White Large").Replace("\r", ""));
            phone.Do("tap Extra Shot");
            // With Extra Shot and quantity 2 the total is $12.00, or $6.00 each, so Extra Shot
            // adds $0.50.
            Assert.Contains("Item Total\n$12.00", phone.Do("enter SfNumericUpDown 2").Replace("\r", ""));
            var refused = phone.Do("tap CartButton");
            Assert.Contains("Cannot add item to the cart", refused);
            Assert.Contains("- Milk", refused);
            phone.Do("tap OK");
            // Oat brings the total to $13.60, or $6.80 each, so Oat adds $0.80. Choosing a milk
            // also fills the required choice that blocked the earlier add.
            Assert.Contains("Item Total\n$13.60", phone.Do("tap Oat").Replace("\r", ""));
            var cart = phone.Do("tap CartButton");
            Assert.Contains("[2] #Quantity", cart);
            Assert.Contains("Flat White Large #ProductName", cart);
            Assert.Contains("$13.60 #ItemTotal", cart);
            // Tapping the cart line reopens the product page with Large selected.
            Assert.Matches(@"Flat White Large\s+\$5\.50\s+\[x\]", phone.Do("tap Flat White Large"));
        }

        [Fact]
        public void EditsAndRemovesCartLinesAndCountsThemOnTheOrderTab()
        {
            var server = XpressServer();
            using var phone = LoggedInAtTheMenu(server);
            phone.Do("tap Food");
            phone.Do("tap Banana Bread");
            phone.Do("tap CartButton");
            phone.Do("tap MenuButton");
            phone.Do("tap Ham & Cheese Croissant");
            // Banana Bread at $5.00 plus the croissant at $7.50 gives $12.50.
            Assert.Contains("Total\n$12.50", phone.Do("tap CartButton").Replace("\r", ""));
            Assert.Contains("(Update)", phone.Do("tap Banana Bread"));
            phone.Do("enter SfNumericUpDown 3");
            // Three Banana Breads make $15.00, plus $7.50 gives $22.50.
            Assert.Contains("Total\n$22.50", phone.Do("tap CartButton").Replace("\r", ""));
            var removed = phone.Do("tap RemoveButton");
            Assert.DoesNotContain("Ham & Cheese Croissant", removed);
            Assert.Contains("$15.00 #ItemTotal", removed);
            phone.Do("tap MenuButton");
            // The Order tab shows 1 even though the quantity is 3, so it counts cart lines, not
            // items.
            Assert.Matches(@"TAB Order\s+Order\s+1\s", phone.Do("tap HomeButton"));
        }

        [Fact]
        public void ACustomerLoggedOutOnTheServerIsAskedToLogInAgain()
        {
            var server = XpressServer();
            using var phone = new PhoneSession(server);
            AccountTests.LogIn(phone, "Jane", "Citizen", "0412345678", "1234");
            new HttpClient().GetStringAsync(server.BaseUrl + "/Plugins/Loyalty/ForceLogout?customerId=1").Wait();
            Assert.Contains("ALERT Login Required: Your session has expired. Please re-login.", phone.Do("tap Order"));
        }
    }
}
