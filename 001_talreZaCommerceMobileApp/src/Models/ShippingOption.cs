/*
 * Carries a pickup date, time text and recurring flag, together with the server's current time,
 * disabled dates and store open days.
 */
using System;
using System.Collections.Generic;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class ShippingOption
    {
        public DateTime PickupDate { get; set; }
        public string PickupTime { get; set; }
        public bool IsRecurring { get; set; }
        public string ServerCurrentTime { get; set; }
        public List<DateTime> DisableDates { get; set; }
        public StoreOpenDays StoreOpenDays { get; set; }
    }
}
