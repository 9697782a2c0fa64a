/*
 * Handles the checkout screen's pickup scheduling and pushes each choice into the bound
 * CheckoutViewModel. The calendar and picker handlers change the model's ShippingOption, keeping
 * the pickup day and the "HH:mm" PickupTime string in step, so each day change keeps the chosen
 * time and each time change keeps the chosen day. The time picker has an hour column and a minute
 * column; its minute list is rebuilt whenever the hour changes. Every handler assumes
 * BindingContext is a CheckoutViewModel.
 */
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.ViewModels;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Xaml;


namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutView : Xamarin.Forms.ContentView
    {

        /// <summary>
        /// Subscribes the picker and calendar events in code and gives the recurring options list a
        /// template built with this view as its parent value.
        /// </summary>
        public CheckoutView()
        {
            InitializeComponent();
            pickupTime.OkButtonClicked += this.PickupTime_OkButtonClicked;
            pickupTime.CancelButtonClicked += this.PickupTime_CancelButtonClicked;
            pickupDate.SelectionChanged += this.PickupDate_SelectionChanged;
            pickupDate.OnMonthCellLoaded += this.PickupDate_OnMonthCellLoaded;
            recurringPickupOptions.ItemTemplate = new Xamarin.Forms.DataTemplate(new RecurringPickupItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }

        /// <summary>
        /// When a month cell loads on or after the current pickup day and that day is in
        /// DisabledDates, the whole DisabledDates list is set as the calendar's blackout dates.
        /// </summary>
        private void PickupDate_OnMonthCellLoaded(object sender, MonthCellLoadedEventArgs e)
        {
            if (BindingContext != null)
            {
                CheckoutViewModel viewModel = (CheckoutViewModel)BindingContext;
                if (e.Date >= viewModel.ShippingOption.PickupDate.Date &&
                    viewModel.DisabledDates.Any(x => x.Date == e.Date))
                {
                    pickupDate.BlackoutDates = viewModel.DisabledDates;
                }
            }

        }

        /// <summary>
        /// Sets the blackout dates again before reading the selection. The first added date becomes
        /// the new pickup date, or DateTime's default if none was added. The first removed date is
        /// stored as PreviousDateSelected.
        /// </summary>
        private void PickupDate_SelectionChanged(object sender, Syncfusion.SfCalendar.XForms.SelectionChangedEventArgs e)
        {
            if (BindingContext != null)
            {
                pickupDate.BlackoutDates = ((CheckoutViewModel)BindingContext).DisabledDates;

                var newSelectedDate = e.DateAdded.FirstOrDefault();
                if (e.DateRemoved != null)
                {
                    ((CheckoutViewModel)BindingContext).PreviousDateSelected = e.DateRemoved.First();
                }
                ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate = newSelectedDate;
            }
        }

        /// <summary>
        /// Cancelling only closes the time picker through the view model flag and leaves the pickup
        /// values as they were.
        /// </summary>
        private void PickupTime_CancelButtonClicked(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            ((CheckoutViewModel)BindingContext).OpenTimePickup = false;
        }

        /// <summary>
        /// Combines the picker's hour and minute with the day already in PickupDate, then updates
        /// the model's four time fields. For example, hour "14" and minute "30" give PickupTime
        /// "14:30" and a SelectedTimeString of "02:30 PM" in an English culture.
        /// </summary>
        private void PickupTime_OkButtonClicked(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            if (BindingContext != null)
            {
                // The picker's NewValue holds one entry per column, hour first and minute second.
                List<Object> timeSelected = (e.NewValue as Collection<Object>).ToList();
                // Any other column count skips the update, but the picker still closes below.
                if (timeSelected.Count == 2)
                {
                    Int32 hour = 0;
                    Int32 minute = 0;
                    for (int i = 0; i < timeSelected.Count; i++)
                    {
                        if (i == 0)
                        {
                            // TryParse leaves the value at 0 when a column's text isn't a number,
                            // so a bad entry gives hour 0 or minute 0, not an exception.
                            Int32.TryParse(timeSelected[i].ToString(), out hour);
                        }

                        if (i == 1)
                        {
                            Int32.TryParse(timeSelected[i].ToString(), out minute);
                        }
                    }

                    DateTime currentDate = ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate;
                    // Seconds are reset to 0 and the day is kept from the earlier pickup date.
                    DateTime newDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, hour, minute, 0);

                    ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate = newDate;
                    ((CheckoutViewModel)BindingContext).ShippingOption.PickupTime = String.Format("{0:HH:mm}", newDate);
                    ((CheckoutViewModel)BindingContext).OrderPickupDateTime = String.Format("{0:dd/MM/yyyy} {1}", ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate,
                        ((CheckoutViewModel)BindingContext).ShippingOption.PickupTime);
                    ((CheckoutViewModel)BindingContext).SelectedTimeString = String.Format("{0:hh:mm tt}", newDate);

                }
            }
            ((CheckoutViewModel)BindingContext).OpenTimePickup = false;
        }



        /// <summary>
        /// Keeps the view model's previous date and pickup day in step with a date picker change.
        /// The old and new values are turned into text and parsed back into DateTime values.
        /// </summary>
        private void PickupDate_DateSelected(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            if (BindingContext != null)
            {
                DateTime newSelectedDate = DateTime.Parse(e.NewValue.ToString());
                ((CheckoutViewModel)BindingContext).PreviousDateSelected = DateTime.Parse(e.OldValue.ToString());
                ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate = newSelectedDate;
                // The day just stored is read back so the existing time of day can be put onto it.
                var currentDate = ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate;
                string newTime = ((CheckoutViewModel)BindingContext).ShippingOption.PickupTime;

                //in case of time is alredy selected we should keep to calculate the date and time
                if (!String.IsNullOrEmpty(newTime))
                {
                    // PickupTime has the "HH:mm" form written by the time handlers, so "09:15"
                    // splits into hour 9 and minute 15.
                    string[] arrayTimeSuggested = newTime.Split(':');
                    if (arrayTimeSuggested.Length == 2)
                    {
                        Int32 hour = 0;
                        Int32 minute = 0;
                        Int32.TryParse(arrayTimeSuggested[0], out hour);
                        Int32.TryParse(arrayTimeSuggested[1], out minute);
                        DateTime newDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, hour, minute, 0);
                        ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate = newDate;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the chosen time both as "HH:mm" text and on PickupDate's day, then closes the
        /// time picker.
        /// </summary>
        private void PickupTime_TimeSelected(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            if (BindingContext != null)
            {
                // The picker value is parsed from its string form, and only its hour and minute
                // are used below.
                DateTime newSelectedTime = DateTime.Parse(e.NewValue.ToString());
                ((CheckoutViewModel)BindingContext).ShippingOption.PickupTime = String.Format("{0:HH:mm}", newSelectedTime);
                ((CheckoutViewModel)BindingContext).OrderPickupDateTime = String.Format("{0:dd/MM/yyyy} {1}", ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate,
                    ((CheckoutViewModel)BindingContext).ShippingOption.PickupTime);

                // OrderPickupDateTime above uses only the day of PickupDate, so it can be
                // formatted before the time is put onto that day here.
                DateTime newDate = ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate;
                DateTime completeDateTime = new DateTime(newDate.Year, newDate.Month, newDate.Day, newSelectedTime.Hour, newSelectedTime.Minute, 0);
                ((CheckoutViewModel)BindingContext).ShippingOption.PickupDate = completeDateTime;
            }

            pickupTime.IsOpen = false;
        }

        /// <summary>
        /// Index 0 of the order type control means a single order and index 1 a recurring one. Any
        /// other index leaves all three flags unchanged.
        /// </summary>
        private void orderType_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            switch (e.Index)
            {
                case 0:
                    ((CheckoutViewModel)BindingContext).SingleOrder = true;
                    ((CheckoutViewModel)BindingContext).RecurringOrder = false;
                    ((CheckoutViewModel)BindingContext).ShippingOption.IsRecurring = false;
                    break;
                case 1:
                    ((CheckoutViewModel)BindingContext).SingleOrder = false;
                    ((CheckoutViewModel)BindingContext).RecurringOrder = true;
                    ((CheckoutViewModel)BindingContext).ShippingOption.IsRecurring = true;
                    break;
            }
        }

        /// <summary>
        /// Toggles the time picker open or shut and always clears the date picker flag, so at most
        /// one of them stays open after a click.
        /// </summary>
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            pickupTime.IsOpen = !pickupTime.IsOpen;
            ((CheckoutViewModel)BindingContext).OpenDatePickup = false;
        }

        /// <summary>
        /// Rebuilds the minute column whenever the selected hour changes, so the minutes listed fit
        /// that hour. The first hour uses the view model's InitialAvailableMinute list. The last
        /// hour stops at the end-of-trading minute. Every other hour gets the full hour, stepped by
        /// the configured increment.
        /// </summary>
        private void pickupTime_SelectionChanged(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            CheckoutViewModel viewModel = (CheckoutViewModel)BindingContext;
            String selectedHour = String.Empty;
            String selectedMinute = String.Empty;
            String oldHour = String.Empty;
            // The minute step comes from settings. With 15, the full list is "00", "15", "30",
            // "45".
            int minuteIncrement = Settings.PickupTimeIncrement;
            Collection<Object> oldValue = e.OldValue as Collection<Object>;
            if (e.NewValue != null)
            {
                Collection<Object> newValue = e.NewValue as Collection<Object>;

                if (newValue.Count == 2)
                {

                    bool isFirstHour = false;
                    bool isLastHour = false;
                    selectedHour = newValue[0].ToString();
                    selectedMinute = newValue[1].ToString();

                    if (oldValue != null)
                    {
                        oldHour = oldValue[0].ToString();
                    }
                    // Scrolling only the minute column keeps the hour equal to the old one, so the
                    // list is left alone. While ChangedDate is set, no rebuild happens.
                    if (selectedHour == oldHour || viewModel.ChangedDate)
                        return;
                    if (viewModel.AvailableTime.Count == 2)
                    {
                        // The stale minute column is dropped, leaving only the hour column at
                        // index 0. A new minute column is added again in each branch below.
                        viewModel.AvailableTime.RemoveAt(1);
                        var hourItems = viewModel.AvailableTime[0];
                        if (hourItems != null)
                        {
                            if (hourItems is ObservableRangeCollection<string>)
                            {
                                ObservableRangeCollection<string> currentCollection =
                                    hourItems as ObservableRangeCollection<string>;
                                // An hour missing from the hour list gives index -1, which counts
                                // as neither first nor last, so it gets the full minute list.
                                int selectedIndex = currentCollection.IndexOf(selectedHour.ToString());
                                isFirstHour = selectedIndex == 0;
                                // The last hour gets special handling only when an end trading
                                // time is configured.
                                isLastHour = selectedIndex == (currentCollection.Count - 1) && !String.IsNullOrEmpty(Settings.EndTradingTime);
                            }
                        }
                    }

                    ObservableRangeCollection<String> secondPickerItems = new ObservableRangeCollection<String>();
                    if (!isFirstHour && !isLastHour)
                    {
                        int minute = 0;
                        bool firstInterval = true;
                        while (minute < 60)
                        {
                            if (firstInterval)
                            {
                                // The first entry is always "00", because 0 is padded by hand.
                                secondPickerItems.Add("0" + minute.ToString());
                                firstInterval = false;
                            }
                            else
                            {
                                minute += minuteIncrement;
                                // Reaching 60 ends the list, so "60" is never listed.
                                if (minute == 60)
                                {
                                    break;

                                }

                                // Minutes below 10 get a leading zero to keep two digits, for
                                // example "05".
                                if (minute < 10)
                                {
                                    secondPickerItems.Add("0" + minute.ToString());
                                }
                                else
                                {
                                    secondPickerItems.Add(minute.ToString());
                                }
                            }
                        }
                        viewModel.AvailableTime.Add(secondPickerItems);
                    }
                    else
                    {
                        if (isFirstHour)
                        {
                            secondPickerItems.AddRange(viewModel.InitialAvailableMinute);
                            viewModel.AvailableTime.Add(secondPickerItems);
                        }
                        else
                        {
                            if (isLastHour)
                            {
                                int lastTimeMinute = 0;
                                if (!String.IsNullOrEmpty(Settings.EndTradingTime))
                                {
                                    var lastTime = viewModel.ParseTime(Settings.EndTradingTime);

                                    // Only the minutes part of the end time limits the list. An
                                    // end time of 17:30 with a 15 minute step gives "00", "15",
                                    // "30".
                                    lastTimeMinute = lastTime.Minutes;

                                    int minute = 0;
                                    bool firstInterval = true;
                                    while (minute < 60)
                                    {
                                        if (firstInterval)
                                        {
                                            secondPickerItems.Add("0" + minute.ToString());
                                            firstInterval = false;
                                        }
                                        else
                                        {
                                            minute += minuteIncrement;
                                            // A step past the closing minute stops the list, so
                                            // with an end minute of 0 only "00" is offered.
                                            if (minute > lastTimeMinute || minute == 60)
                                            {
                                                break;

                                            }

                                            if (minute < 10)
                                            {
                                                secondPickerItems.Add("0" + minute.ToString());
                                            }
                                            else
                                            {
                                                secondPickerItems.Add(minute.ToString());
                                            }
                                        }
                                    }
                                    // Appending restores two columns, which the OK handler above
                                    // needs before it reads a time.
                                    viewModel.AvailableTime.Add(secondPickerItems);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
