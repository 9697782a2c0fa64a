/*
 * Drives the app through checkout on a device process against a server with Xpress ordering on.
 * AtCheckout logs in, adds Banana Bread from Food and opens checkout, and can first fix the server
 * clock or change server data; AtPayment goes one step further, to the payment page. The tests
 * check the pickup date and time rules, totals, payment outcomes, server order status and error
 * alerts.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace talreZa.Commerce.Mobile.App.Tests
{
    public class CheckoutTests
    {
        /// <summary>
        /// The server comes back through out so tests can change or inspect its data after the
        /// phone reaches checkout. setup runs before login, so its changes are in place when
        /// checkout loads.
        /// </summary>
        private static PhoneSession AtCheckout(out Server.ServerHost server, DateTime? now = null, Action<Server.ServerHost> setup = null)
        {
            server = OrderingTests.XpressServer();
            server.Data.Now = now;
            setup?.Invoke(server);
            var phone = OrderingTests.LoggedInAtTheMenu(server);
            phone.Do("tap Food");
            phone.Do("tap Banana Bread");
            phone.Do("tap CartButton");
            phone.Do("tap CheckoutButton");
            return phone;
        }

        private static PhoneSession AtPayment(out Server.ServerHost server)
        {
            var phone = AtCheckout(out server);
            phone.Do("tap PaymentButton");
            return phone;
        }

        [Fact]
        public void PicksAPickupTimeRefusesAClosedDayAndPays()
        {
            using var phone = AtCheckout(out _);
            var checkout = phone.Screen;
            Assert.Contains("CALENDAR", phone.Do("tap PickupDateButton"));
            // Finds the Sunday of next week, 7 to 13 days ahead. On a Wednesday (3): (0 - 3 + 7) %
            // 7 = 4, plus 7 gives 11 days. On a Sunday the result is 7.
            var sunday = DateTime.Today.AddDays(((int)DayOfWeek.Sunday - (int)DateTime.Today.DayOfWeek + 7) % 7 + 7);
            Assert.Contains("date refused", phone.Do($"enter pickupDate {sunday:yyyy-MM-dd}"));
            // Takes the first bracketed hh:mm on the checkout screen and enters that same hour and
            // minute as the pickup time.
            var time = Regex.Match(checkout, @"\((\d\d):(\d\d)");
            // The doubled braces in the interpolated string produce the regex quantifier {4}.
            Assert.Matches($@"\d\d/\d\d/\d{{4}} {time.Groups[1].Value}:{time.Groups[2].Value} #PickupDateTime", phone.Do($"enter pickupTime {time.Groups[1].Value} {time.Groups[2].Value}"));
            var payment = phone.Do("tap PaymentButton");
            // The first order placed on this server is expected to be #1004, and it totals the
            // $5.00 Banana Bread.
            Assert.Contains("Order #1004: $5.00", payment);
            Assert.Contains("Payment Completed", phone.Do("open Pay"));
            phone.Do("tap OK");
            phone.Do("tap HomeButton");
            // 255 is the customer's starting 250 points plus one point per dollar of the $5.00
            // order.
            Assert.Contains("255 #LoyaltyPoint", phone.Do("tap Home"));
            Assert.Contains("#1004", phone.Do("tap View History"));
        }

        [Fact]
        public void BeforeOpeningOffersOpeningTimesAndChangesTheDateOnlyWhenConfirmed()
        {
            // With the server clock at 05:00, before opening, the first time offered is 07:15.
            using var phone = AtCheckout(out _, new DateTime(2026, 12, 14, 5, 0, 0));
            Assert.Contains("(07:15 AM) #TimePickup", phone.Screen);
            phone.Do("tap PickupDateButton");
            phone.Do("enter pickupDate 2026-12-16");
            Assert.Contains("16/12/2026 07:15 #PickupDateTime", phone.Do("tap OK"));
            Assert.Contains("PICKER #pickupTime [07 08", phone.Do("tap TimePickup"));
            phone.Do("tap PickupDateButton");
            phone.Do("enter pickupDate 2026-12-17");
            // Choosing the 17th and then tapping Cancel must leave both the date button and the
            // pickup date and time on the 16th.
            Assert.Matches(@"\(16/12/2026\) #PickupDateButton[\s\S]*16/12/2026 07:15 #PickupDateTime", phone.Do("tap Cancel"));
        }

        [Fact]
        public void TotalsEachLineOfTheSameProductAtCheckout()
        {
            using var phone = AtCheckout(out _, setup: s => s.Data.Customers[0].Cart.AddRange(new[]
            {
                new Server.Line { Id = 101, ProductId = 3, Quantity = 1, Condiments = { 12 } },
                new Server.Line { Id = 102, ProductId = 3, Quantity = 2, Condiments = { 13 } }
            }));
            // Both cart lines are for product 3 but have different condiments, and each must count
            // toward the total. Carriage returns are removed so the match does not depend on line
            // endings.
            Assert.Contains("Total\n$20.10", phone.Screen.Replace("\r", ""));
        }

        [Fact]
        public void AfterTheLastPickupHourTodayAnotherDayIsChosen()
        {
            // At 19:50 with 60 extra minutes, no pickup time is left today, so checkout opens with
            // an alert. Choosing the next day then gives 08:15.
            using var phone = AtCheckout(out _, new DateTime(2026, 12, 14, 19, 50, 0), s => s.Data.Settings["PickupTimeAdditional"] = 60);
            Assert.Contains("ALERT Checkout Error - Set PickupTime", phone.Screen);
            phone.Do("answer OK");
            phone.Do("tap PickupDateButton");
            phone.Do("enter pickupDate 2026-12-15");
            Assert.Contains("15/12/2026 08:15 #PickupDateTime", phone.Do("tap OK"));
        }

        [Fact]
        public void AnUnreachableServerLeavesNoSpinnerWhenPlacingTheOrder()
        {
            using var phone = AtCheckout(out var server);
            // The server is stopped only after the phone reaches checkout, so the call that fails
            // is the one that places the order. After the alert the busy indicator must be gone.
            server.StopAsync().Wait();
            Assert.Contains("ALERT Server call", phone.Do("tap PaymentButton"));
            Assert.DoesNotContain("POPUP #indicator", phone.Do("answer OK"));
        }

        [Fact]
        public void ADeclinedPaymentShowsPaymentFailed()
        {
            using var phone = AtPayment(out var server);
            Assert.Contains("Payment Failed", phone.Do("open Decline"));
            // A declined payment leaves order 1004 Pending on the server.
            Assert.Equal("Pending", server.Data.Orders.Find(o => o.Id == 1004).Status);
        }

        [Fact]
        public void ACancelledPaymentReturnsToCheckoutWhereTheOrderCanBeCancelled()
        {
            using var phone = AtPayment(out var server);
            Assert.Contains("(Payment) #PaymentButton", phone.Do("open Cancel"));
            Assert.Contains("Are you sure you want to cancel your order?", phone.Do("tap CancelButton"));
            Assert.Contains("Your Order has been cancelled.", phone.Do("tap Yes"));
            Assert.NotEqual("Pending", server.Data.Orders.Find(o => o.Id == 1004).Status);
        }

        [Fact]
        public void LeavingThePaymentPageAsksFirstAndThePendingOrderIsPaidAfterARestart()
        {
            Server.ServerHost server;
            string dataDir;
            // When this block ends, the first device process is killed. A new session on the same
            // DataDir then acts as the app restarting with its stored data.
            using (var before = AtPayment(out server))
            {
                dataDir = before.DataDir;
                Assert.Contains("ALERT Payment: Do you really want to leave the payment page?", before.Do("back"));
                Assert.Matches(@"\(Home\) #HomeButton\s+Menu\s+1\s", before.Do("answer Yes"));
            }
            using var phone = new PhoneSession(server, dataDir);
            Assert.Matches(@"Menu\s+1\s+\$5\.00", phone.Do("tap Order"));
            phone.Do("tap ImageButton");
            Assert.Contains("Order #1004", phone.Do("tap PaymentButton"));
            Assert.Contains("Payment Completed", phone.Do("open Pay"));
            Assert.Equal("Paid", server.Data.Orders.Find(o => o.Id == 1004).Status);
        }

        [Fact]
        public void AnEmptiedCartIsNotPlaced()
        {
            using var phone = AtCheckout(out var server);
            // The cart is emptied on the server after the phone shows checkout, so the app must
            // refuse at placement time and create no order 1004.
            server.Data.Customers.Find(c => c.Id == 1).Cart.Clear();
            Assert.Contains("ALERT Proceed Order: Cart is empty", phone.Do("tap PaymentButton"));
            Assert.Null(server.Data.Orders.Find(o => o.Id == 1004));
        }
    }
}
