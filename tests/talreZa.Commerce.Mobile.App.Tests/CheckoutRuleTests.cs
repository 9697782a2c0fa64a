/*
 * Checks which pickup date and time the checkout view model picks from a server clock, fixed
 * trading settings, the store's open days and any disabled dates. Each case applies the settings
 * and a fresh ShippingOption, calls SetPickup and then SetPickupTime, and compares the date and
 * time left on ShippingOption.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xunit;

namespace talreZa.Commerce.Mobile.App.Tests
{
    public class CheckoutRuleTests
    {
        /// <summary>
        /// The first case shows the rule: 10:07 plus 15 extra minutes is 10:22, which rounds up to
        /// the next 15-minute step, 10:30. A time after 20:00 or before 07:00 gives opening time
        /// plus 15, 07:15. 16/03/2031 is a Sunday, which the default days leave closed, so that
        /// case moves to Monday the 17th.
        /// </summary>
        [Theory]
        [InlineData("14/03/2031 10:07", "14/03/2031", "10:30")]
        [InlineData("16/03/2031 10:07", "17/03/2031", "07:15")]
        [InlineData("14/03/2031 21:10", "15/03/2031", "07:15")]
        [InlineData("14/03/2031 05:00", "14/03/2031", "07:15")]
        [InlineData("15/03/2031 10:07", "24/03/2031", "07:15", "Monday", "16/03/2031")]
        public async Task PickupIsTheNextIncrementAfterPreparationWithinTradingHoursOnAnOpenDay(string serverTime, string date, string time, string openDays = "Monday Tuesday Wednesday Thursday Friday Saturday", string disableDate = null)
        {
            // Each case gets its own new temp folder as app data, so stored values from other runs
            // are not loaded.
            Xamarin.Essentials.FileSystem.AppDataDirectory = Path.Combine(Path.GetTempPath(), "talreza-tests", Guid.NewGuid().ToString("N"));
            Settings.PickupTimeIncrement = 15;
            Settings.PickupTimeAdditional = 15;
            Settings.StartTradingTime = "07:00";
            Settings.EndTradingTime = "20:00";
            var checkout = new CheckoutViewModel();
            await checkout.LoadPickupDefaults();
            checkout.ShippingOption = new ShippingOption
            {
                ServerCurrentTime = serverTime,
                DisableDates = new System.Collections.Generic.List<DateTime>(),
                StoreOpenDays = new StoreOpenDays()
            };
            foreach (var day in openDays.Split(' '))
            {
                // The property is set by reflection, so each word must match a StoreOpenDays
                // property name exactly, with one space between names; an unknown name makes
                // GetProperty return null and the call throw.
                typeof(StoreOpenDays).GetProperty(day).SetValue(checkout.ShippingOption.StoreOpenDays, true);
            }
            if (disableDate != null)
            {
                checkout.ShippingOption.DisableDates.Add(DateTime.ParseExact(disableDate, "dd/MM/yyyy", null));
            }
            await checkout.SetPickup();
            await checkout.SetPickupTime();
            Assert.Equal(date, checkout.ShippingOption.PickupDate.ToString("dd/MM/yyyy"));
            Assert.Equal(time, checkout.ShippingOption.PickupTime);
            Assert.Contains(checkout.DisabledDates, d => d.Date == new DateTime(2031, 3, 30));
        }
    }
}
