/*
 * Holds one weekday's state for the recurring-order choices: the day, whether it is enabled or
 * selected, its pickup time, its time text, and whether its time picker is open. Each setter goes
 * through SetProperty. The checkout view model creates one per weekday and opens the matching
 * picker when the recurring time command names that day.
 */
using System;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class PickupOption : BaseDataObject
    {
        Day _day;

        public Day Day
        {
            get { return _day; }
            set { SetProperty(ref _day, value); }
        }

        bool _enable;

        public bool Enable
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value); }
        }

        bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        TimeSpan _pickupTime;

        public TimeSpan PickupTime
        {
            get { return _pickupTime; }
            set { SetProperty(ref _pickupTime, value); }
        }

        bool _openRecurringTimePickup;

        public bool OpenRecurringTimePickup
        {
            get { return _openRecurringTimePickup; }
            set { SetProperty(ref _openRecurringTimePickup, value); }
        }

        string _recurringTime;

        public string RecurringTime
        {
            get { return _recurringTime; }
            set { SetProperty(ref _recurringTime, value); }
        }
    }
}
