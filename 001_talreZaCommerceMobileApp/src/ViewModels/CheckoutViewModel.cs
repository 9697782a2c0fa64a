/*
 * Works out the earliest pickup date and time a checkout may offer, and the hour and minute
 * choices a picker shows for it. SetPickup reads the server time from ShippingOption as
 * "day/month/year hour:minute" and rounds it up to the pickup interval. It then moves it past
 * disabled or closed days, opening and closing hours and an excluded window, and adds extra
 * minutes. It also fills DisabledDates and MaxDate for the calendar. SetPickupTime builds the hour
 * and minute lists from the same settings, and it depends on the ServerCurrentTime and PickupDate
 * that SetPickup left. The confirm and cancel commands change the pickup date and rerun
 * SetPickupTime.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class CheckoutViewModel : BaseViewModel
    {
        public CheckoutViewModel()
        {
            // Acts only when the command parameter is an SfPicker. It raises the date flag, lowers
            // the time flag and sets the passed picker's IsOpen to false. Any other parameter is
            // ignored.
            DatePickupCommand = new Command((param) =>
            {
                if (param is Syncfusion.SfPicker.XForms.SfPicker)
                {
                    OpenDatePickup = true;
                    OpenTimePickup = false;
                    Syncfusion.SfPicker.XForms.SfPicker picker = param as Syncfusion.SfPicker.XForms.SfPicker;
                    picker.IsOpen = false;
                }
            });

            // Mirrors DatePickupCommand but leaves the passed picker's IsOpen untouched.
            TimePickupCommand = new Command((param) =>
            {
                if (param is Syncfusion.SfPicker.XForms.SfPicker)
                {
                    OpenTimePickup = true;
                    OpenDatePickup = false;
                }
            });

            RecurringTimePickupCommand = new Command<string>(async (day) =>
            {
                await OpenRecurringTimePickupCommand(day);
            });

            // ChangedDate is true only while the selection is committed and the time lists are
            // rebuilt. The display string reuses ShippingOption.PickupTime, which SetPickupTime
            // rewrites in 24-hour "HH:mm" form unless no hours are left for the date.
            ConfirmDateSelection = new Command(async () =>
            {
                ChangedDate = true;
                ShippingOption.PickupDate = SelectedDate;
                await SetPickupTime();


                OrderPickupDateTime = $"{ShippingOption.PickupDate:dd/MM/yyyy} {ShippingOption.PickupTime}";
                OpenDatePickup = false;
                ChangedDate = false;
            });
            // Puts PreviousDateSelected back into both the shipping option and the picker's date,
            // then rebuilds the time lists for that date.
            CancelDateSelection = new Command(async () =>
            {
                ShippingOption.PickupDate = PreviousDateSelected;
                SelectedDate = PreviousDateSelected;
                await SetPickupTime();

                OrderPickupDateTime = $"{ShippingOption.PickupDate:dd/MM/yyyy} {ShippingOption.PickupTime}";
                OpenDatePickup = false;
            });

            // These collections are created before LoadPickupDefaults and before any SetPickupTime
            // call, because SetPickupTime clears and refills them rather than replacing them.
            AvailableTime = new ObservableCollection<object>();
            DisabledDates = new List<DateTime>();

            InitialAvailableHours = new ObservableRangeCollection<string>();
            InitialAvailableMinute = new ObservableRangeCollection<string>();            

            // The returned task is not awaited, but LoadPickupDefaults contains no await, so it
            // runs to completion before the constructor returns.
            LoadPickupDefaults();
        }

        #region Commands

        public ICommand DatePickupCommand { get; set; }

        public ICommand TimePickupCommand { get; set; }

        public ICommand RecurringTimePickupCommand { get; set; }

        public ICommand ConfirmDateSelection { get; set; }

        public ICommand CancelDateSelection { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Stays at today's midnight until SetPickup parses a server time. SetPickupTime compares
        /// the pickup date against this value to decide whether the pickup falls on the current
        /// day.
        /// </summary>
        DateTime _serverCurrentTime = DateTime.Today;

        public DateTime ServerCurrentTime
        {
            get { return _serverCurrentTime; }
            set { SetProperty(ref _serverCurrentTime, value); }
        }

        DateTime _previousDateSelected;

        public DateTime PreviousDateSelected
        {
            get { return _previousDateSelected; }
            set { SetProperty(ref _previousDateSelected, value); }
        }

        /// <summary>
        /// SetPickup rebuilds this list on each run from the server's disable dates and from closed
        /// weekdays up to MaxDate. GetNextAllowedDate skips any date found here.
        /// </summary>
        List<DateTime> _disabledDates;

        public List<DateTime> DisabledDates
        {
            get { return _disabledDates; }
            set { SetProperty(ref _disabledDates, value); }
        }

        /// <summary>
        /// DateTime.MaxValue leaves the calendar unbounded until SetPickup sets a limit.
        /// </summary>
        DateTime _maxDate = DateTime.MaxValue;

        public DateTime MaxDate
        {
            get { return _maxDate; }
            set { SetProperty(ref _maxDate, value); }
        }

        DateTime _selectedDate;

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }

        string _selectedTimeString;

        public string SelectedTimeString
        {
            get { return _selectedTimeString; }
            set { SetProperty(ref _selectedTimeString, value); }
        }

        /// <summary>
        /// True only inside ConfirmDateSelection.
        /// </summary>
        bool _changedDate;

        public bool ChangedDate
        {
            get { return _changedDate; }
            set { SetProperty(ref _changedDate, value); }
        }

        #endregion

        bool _singleOrder;

        public bool SingleOrder
        {
            get { return _singleOrder; }
            set { SetProperty(ref _singleOrder, value); }
        }

        bool _recurringOrder;

        public bool RecurringOrder
        {
            get { return _recurringOrder; }
            set { SetProperty(ref _recurringOrder, value); }
        }

        bool _openDatePickup;

        public bool OpenDatePickup
        {
            get { return _openDatePickup; }
            set { SetProperty(ref _openDatePickup, value); }
        }

        bool _openTimePickup;

        public bool OpenTimePickup
        {
            get { return _openTimePickup; }
            set { SetProperty(ref _openTimePickup, value); }
        }

        /// <summary>
        /// Stays null unless recurring orders were enabled when the defaults loaded.
        /// </summary>
        ObservableCollection<PickupOption> _recurringOptions;

        public ObservableCollection<PickupOption> RecurringOptions
        {
            get { return _recurringOptions; }
            set { SetProperty(ref _recurringOptions, value); }
        }

        /// <summary>
        /// Enable Recurring Order for shop
        /// </summary>
        bool _enableRecurringOrder;

        public bool EnableRecurringOrder
        {
            get { return _enableRecurringOrder; }
            set { SetProperty(ref _enableRecurringOrder, value); }
        }

        /// <summary>
        /// Pickup time interval in minutes
        /// </summary>
        int _minutesTimeInterval;

        /// <summary>
        /// SetPickup rounds with this value, while SetPickupTime reads Settings.PickupTimeIncrement
        /// directly; both come from the same setting. A zero interval makes the modulo in SetPickup
        /// throw DivideByZeroException.
        /// </summary>
        public int MinutesTimeInterval
        {
            get { return _minutesTimeInterval; }
            set { SetProperty(ref _minutesTimeInterval, value); }
        }

        /// <summary>
        /// This holds the computed pickup date rather than the calendar day, and MaxDate is counted
        /// from it.
        /// </summary>
        DateTime _todayDate;

        public DateTime TodayDate
        {
            get { return _todayDate; }
            set { SetProperty(ref _todayDate, value); }
        }

        DateTime _recurringStartDate;

        public DateTime RecurringStartDate
        {
            get { return _recurringStartDate; }
            set { SetProperty(ref _recurringStartDate, value); }
        }

        string _orderPickupDateTime;

        public string OrderPickupDateTime
        {
            get { return _orderPickupDateTime; }
            set { SetProperty(ref _orderPickupDateTime, value); }
        }

        ShippingOption _shippingOption;

        public ShippingOption ShippingOption
        {
            get { return _shippingOption; }
            set { SetProperty(ref _shippingOption, value); }
        }

        /// <summary>
        /// Includes the additional pickup minutes that SetPickup adds.
        /// </summary>
        TimeSpan _selectedTime;

        public TimeSpan SelectedTime
        {
            get { return _selectedTime; }
            set { SetProperty(ref _selectedTime, value); }
        }

        /// <summary>
        /// Once SetPickupTime passes its null check, this holds exactly two entries: the hour list
        /// first, then the minute list.
        /// </summary>
        ObservableCollection<object> _availableTime;

        public ObservableCollection<object> AvailableTime
        {
            get { return _availableTime; }
            set { SetProperty(ref _availableTime, value); }
        }

        ObservableRangeCollection<string> _initialAvailableHours;

        public ObservableRangeCollection<string> InitialAvailableHours
        {
            get { return _initialAvailableHours; }
            set { SetProperty(ref _initialAvailableHours, value); }
        }

        ObservableRangeCollection<string> _initialAvailableMinutes;

        public ObservableRangeCollection<string> InitialAvailableMinute
        {
            get { return _initialAvailableMinutes; }
            set { SetProperty(ref _initialAvailableMinutes, value); }
        }

        public async Task LoadPickupDefaults()
        {
            EnableRecurringOrder = Settings.EnableRecurringOrder;

            // The order matters, because SingleOrder is computed from the previous RecurringOrder.
            // If recurring is disabled, the result is single true and recurring false. If it is
            // enabled and RecurringOrder was false, as on construction, the result is the same. If
            // it is enabled and RecurringOrder was already true, single becomes false and
            // recurring stays true.
            SingleOrder = !EnableRecurringOrder || !RecurringOrder;
            RecurringOrder = EnableRecurringOrder && !SingleOrder;

            MinutesTimeInterval = Settings.PickupTimeIncrement;

            // Builds a fresh collection of seven options, Monday through Sunday, on each call.
            if (EnableRecurringOrder)
            {
                RecurringOptions = new ObservableCollection<PickupOption>();
                RecurringOptions.Add(new PickupOption { Day = Day.Monday });
                RecurringOptions.Add(new PickupOption { Day = Day.Tuesday });
                RecurringOptions.Add(new PickupOption { Day = Day.Wednesday });
                RecurringOptions.Add(new PickupOption { Day = Day.Thursday });
                RecurringOptions.Add(new PickupOption { Day = Day.Friday });
                RecurringOptions.Add(new PickupOption { Day = Day.Saturday });
                RecurringOptions.Add(new PickupOption { Day = Day.Sunday });
            }
        }

        public async Task SetPickup()
        {
            if (ShippingOption == null)
            {
                // When the option is missing, only the alert is shown and no state changes.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Checkout Error", "Cannot proceed to checkout. Please retry again later.", "OK");
                return;
            }

            // Every check below must pass, and each failure ends the method with nothing changed.
            // The checks are one space between the date and the time, three '/' parts and two ':'
            // parts.
            if (!string.IsNullOrEmpty(ShippingOption.ServerCurrentTime))
            {
                var serverTimeParts = ShippingOption.ServerCurrentTime.Split(' ');
                if (serverTimeParts.Length == 2 && !string.IsNullOrEmpty(serverTimeParts[0]) && !string.IsNullOrEmpty(serverTimeParts[1]))
                {
                    var strDate = serverTimeParts[0].Split('/');
                    var strTime = serverTimeParts[1].Split(':');
                    if (strDate.Length == 3 && strTime.Length == 2)
                    {
                        int day = 0;
                        int month = 0;
                        int year = 0;
                        int hours = 0;
                        int minutes = 0;

                        // A part that fails to parse stays 0. A zero day, month or year skips all
                        // the work below, while a zero hour or minute is accepted.
                        int.TryParse(strDate[0], out day);
                        int.TryParse(strDate[1], out month);
                        int.TryParse(strDate[2], out year);
                        int.TryParse(strTime[0], out hours);
                        int.TryParse(strTime[1], out minutes);


                        // These minutes are added only at the end, after the opening, closing and
                        // exclusion adjustments.
                        int additionalPickupMinutes = Settings.PickupTimeAdditional;

                        // Stays true while the pickup may remain on the current date. It is
                        // cleared when that date is disabled or the store's value for the day is
                        // not true.
                        bool todaySelected = true;
                        if (day > 0 && month > 0 && year > 0)
                        {
                            // The unrounded server time is stored. Out-of-range parts, such as
                            // month 13, make the DateTime constructor throw
                            // ArgumentOutOfRangeException.
                            ServerCurrentTime = new DateTime(year, month, day, hours, minutes, 0);

                            // Rounds the minutes up to the next multiple of the interval and
                            // carries the overflow into the hour and then the day; exact multiples
                            // stay. With interval 15, 10:07 becomes 10:15. 23:52 becomes minute
                            // 60, then hour 24, then day+1 at 00:00.
                            if ((minutes % (MinutesTimeInterval)) != 0)
                            {
                                minutes = MinutesTimeInterval * ((minutes / MinutesTimeInterval) + 1);

                                if (minutes >= 60)
                                {
                                    hours++;
                                    minutes -= 60;
                                }

                                if (hours >= 24)
                                {
                                    day++;
                                    hours -= 24;
                                }

                                // Carries a day past the month's length into the next month, so
                                // day 32 of month 1 becomes day 1 of month 2. February gets 29
                                // days when the year is divisible by 4 and 28 otherwise.
                                switch (month)
                                {
                                    case 1:
                                    case 3:
                                    case 5:
                                    case 7:
                                    case 8:
                                    case 10:
                                    case 12:
                                        {
                                            if (day > 31)
                                            {
                                                month++;
                                                day -= 31;
                                            }
                                        }
                                        break;
                                    case 2:
                                        {
                                            if (year % 4 == 0)
                                            {
                                                if (day > 29)
                                                {
                                                    month++;
                                                    day -= 29;
                                                }
                                            }
                                            else
                                            {
                                                if (day > 28)
                                                {
                                                    month++;
                                                    day -= 28;
                                                }
                                            }
                                        }
                                        break;
                                    case 4:
                                    case 6:
                                    case 9:
                                    case 11:
                                        {
                                            if (day > 30)
                                            {
                                                month++;
                                                day -= 30;
                                            }
                                        }
                                        break;
                                }

                                // Carries month 13 into January of the next year.
                                if (month > 12)
                                {
                                    year++;
                                    month -= 12;
                                }
                            }

                            // A missing or past pickup date is replaced with the server time. This
                            // value feeds only the disabled-date check below, because every branch
                            // after that overwrites PickupDate.
                            if (ShippingOption.PickupDate == DateTime.MinValue || ShippingOption.PickupDate.Date < ServerCurrentTime.Date)
                            {
                                //Pickup Date will be set as the serverCurrentTime
                                ShippingOption.PickupDate = ServerCurrentTime;                                
                            }

                            // A new list on each call keeps repeated calls from piling up entries.
                            DisabledDates = new List<DateTime>();

                            if (ShippingOption.DisableDates != null && ShippingOption.DisableDates.Count > 0)
                            {
                                // Each server disable date is stored one day later, so an entry on
                                // day N disables day N+1. Dates already present are skipped.
                                ShippingOption.DisableDates.ForEach(x =>
                                {
                                    if (!DisabledDates.Any(o => o.Date == x.Date.AddDays(1)))
                                    {
                                        DisabledDates.Add(x.AddDays(1));
                                    }
                                });                                

                                if (DisabledDates.Any(x => x.Date == ShippingOption.PickupDate.Date))
                                {
                                    todaySelected = false;
                                }
                            }

                            if (todaySelected)
                            {
                                // Reads the StoreOpenDays property named after the server date's
                                // weekday, such as "Monday", through reflection. A null value
                                // leaves todaySelected true. A value whose text is not a boolean
                                // sets it false, because bool.TryParse outputs false on failure.
                                var storeOpeningToday = ShippingOption.StoreOpenDays.GetType().GetProperty(ServerCurrentTime.DayOfWeek.ToString()).GetValue(ShippingOption.StoreOpenDays);

                                if (storeOpeningToday != null)
                                {
                                    bool.TryParse(storeOpeningToday.ToString(), out todaySelected);
                                }
                            }

                            if (!todaySelected)
                            {
                                // AddDays keeps the server's time of day; the opening-time step
                                // below then moves it, because the new date lies after the server
                                // date.
                                ShippingOption.PickupDate = GetNextAllowedDate(ServerCurrentTime);
                            }
                            else if (year > 0 && month > 0 && day > 0)
                            {
                                // Uses the rounded parts, so a server time of 10:07 with interval
                                // 15 gives 10:15.
                                ShippingOption.PickupDate = new DateTime(year, month, day, hours, minutes, 0);
                            }
                            else
                            {
                                ShippingOption.PickupDate = GetNextAllowedDate(ServerCurrentTime);
                            }

                            // Tracks the pickup time before the additional minutes. Every
                            // adjustment below assigns the same value to both this and PickupDate,
                            // so the two stay equal until the minutes are added.
                            var actualChangedPickupTimeWithoutAdditional = ShippingOption.PickupDate;
                            if (!string.IsNullOrEmpty(Settings.StartTradingTime))
                            {
                                // Later dates, and current-day times before opening, move to the
                                // opening time. With opening "08:30", a rounded 07:15 becomes
                                // 08:30.
                                if ((ShippingOption.PickupDate.Date > ServerCurrentTime.Date) || actualChangedPickupTimeWithoutAdditional.TimeOfDay < ParseTime(Settings.StartTradingTime))
                                {
                                    actualChangedPickupTimeWithoutAdditional = new DateTime(ShippingOption.PickupDate.Year, ShippingOption.PickupDate.Month, ShippingOption.PickupDate.Day, ParseTime(Settings.StartTradingTime).Hours, ParseTime(Settings.StartTradingTime).Minutes, 0);
                                    ShippingOption.PickupDate = actualChangedPickupTimeWithoutAdditional;
                                }
                            }
                            if (!string.IsNullOrEmpty(Settings.EndTradingTime))
                            {
                                // A current-day time after closing moves to the next allowed date
                                // at the opening time.
                                if (ShippingOption.PickupDate.Date == ServerCurrentTime.Date)
                                {
                                    if (actualChangedPickupTimeWithoutAdditional.TimeOfDay > ParseTime(Settings.EndTradingTime))
                                    {
                                        // next day selected pickup time
                                        ShippingOption.PickupDate = GetNextAllowedDate(ShippingOption.PickupDate);
                                        actualChangedPickupTimeWithoutAdditional = new DateTime(ShippingOption.PickupDate.Year, ShippingOption.PickupDate.Month, ShippingOption.PickupDate.Day, ParseTime(Settings.StartTradingTime).Hours, ParseTime(Settings.StartTradingTime).Minutes, 0);
                                        ShippingOption.PickupDate = actualChangedPickupTimeWithoutAdditional;
                                    }
                                }
                            }
                            // The excluded window is half-open. With "12:00" to "13:00", 12:15
                            // moves to 13:00, while 13:00 itself stays.
                            if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom) && !string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo))
                            {
                                var startExcludeTime = ParseTime(Settings.ExcludeTradingTimeFrom);
                                var endExcludeTime = ParseTime(Settings.ExcludeTradingTimeTo);

                                if (actualChangedPickupTimeWithoutAdditional.TimeOfDay >= startExcludeTime && actualChangedPickupTimeWithoutAdditional.TimeOfDay < endExcludeTime)
                                {
                                    actualChangedPickupTimeWithoutAdditional = new DateTime(ShippingOption.PickupDate.Year, ShippingOption.PickupDate.Month, ShippingOption.PickupDate.Day, ParseTime(Settings.ExcludeTradingTimeTo).Hours, ParseTime(Settings.ExcludeTradingTimeTo).Minutes, 0);
                                    ShippingOption.PickupDate = actualChangedPickupTimeWithoutAdditional;
                                }
                            }

                            // The same minutes are added to both values, so 16:45 plus 20 gives
                            // 17:05. PickupTime is stored in 24-hour form, and SelectedTimeString
                            // in 12-hour form with an AM/PM designator.
                            actualChangedPickupTimeWithoutAdditional = actualChangedPickupTimeWithoutAdditional.AddMinutes(additionalPickupMinutes);
                            ShippingOption.PickupDate = ShippingOption.PickupDate.AddMinutes(additionalPickupMinutes);

                            ShippingOption.PickupTime = actualChangedPickupTimeWithoutAdditional.ToString("HH:mm");

                            SelectedTimeString = actualChangedPickupTimeWithoutAdditional.ToString("hh:mm tt");

                            // The date part can roll past midnight with the added minutes, because
                            // it comes from PickupDate after the addition.
                            OrderPickupDateTime = $"{ShippingOption.PickupDate:dd/MM/yyyy} {actualChangedPickupTimeWithoutAdditional:hh:mm tt}";

                            TodayDate = ShippingOption.PickupDate;
                            SelectedDate = ShippingOption.PickupDate;
                            SelectedTime = ShippingOption.PickupDate.TimeOfDay;

                            // A positive setting of 14 allows picking up to 14 days after the
                            // pickup date. Zero or less allows one year.
                            if (Settings.CheckoutCalendarRestrictMaxDaysAhead > 0)
                            {
                                MaxDate = TodayDate.AddDays(Settings.CheckoutCalendarRestrictMaxDaysAhead);
                            }
                            else
                            {
                                MaxDate = TodayDate.AddYears(1);
                            }

                            // Checks each day after the pickup date up to and including MaxDate,
                            // 14 dates for a 14-day window, and disables those whose weekday is
                            // not open. The pickup date itself is not checked here.
                            TimeSpan diff = MaxDate.Date - TodayDate.Date;
                            if (diff.Days > 0)
                            {
                                var noOfDays = diff.Days;                                

                                var newPickupDate = ShippingOption.PickupDate;
                                for (int i = 1; i <= noOfDays; i++)
                                {
                                    newPickupDate = ShippingOption.PickupDate.AddDays(i);

                                    // A null value leaves the date enabled, while any text that is
                                    // not a boolean counts as closed.
                                    var storeOpening = ShippingOption.StoreOpenDays.GetType().GetProperty(newPickupDate.DayOfWeek.ToString()).GetValue(ShippingOption.StoreOpenDays);

                                    if (storeOpening != null)
                                    {
                                        bool isOpenForBusiness = false;
                                        bool.TryParse(storeOpening.ToString(), out isOpenForBusiness);

                                        if (!isOpenForBusiness)
                                        {
                                            if (!DisabledDates.Any(x => x.Date == newPickupDate.Date))
                                            {
                                                DisabledDates.Add(newPickupDate);
                                            }
                                        }
                                    }
                                }                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the picker's hour and minute lists for the current pickup date and takes the
        /// first hour and first minute as the pickup time. It returns early, with an alert, when
        /// the shipping option is missing or no hours remain.
        /// </summary>
        public async Task SetPickupTime()
        {
            if (ShippingOption == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Checkout Error - Set PickupTime", "Cannot proceed to checkout. Please retry again later.", "OK");
                return;
            }

            AvailableTime.Clear();

            ObservableRangeCollection<string> lstHour = new ObservableRangeCollection<string>();
            ObservableRangeCollection<string> lstMinute = new ObservableRangeCollection<string>();

            // Any trading setting that is empty leaves its hour or minute at 0.
            var startHours = 0;
            var startMinutes = 0;
            if (!string.IsNullOrEmpty(Settings.StartTradingTime))
            {
                var startTimeSpan = ParseTime(Settings.StartTradingTime);
                startHours = startTimeSpan.Hours;
                startMinutes = startTimeSpan.Minutes;
            }

            var endHours = 0;
            if (!string.IsNullOrEmpty(Settings.EndTradingTime))
            {
                var endTimeSpan = ParseTime(Settings.EndTradingTime);
                endHours = endTimeSpan.Hours;
            }

            var excludeStartHours = 0;
            if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom))
            {
                var excludeStartTimeSpan = ParseTime(Settings.ExcludeTradingTimeFrom);
                excludeStartHours = excludeStartTimeSpan.Hours;
            }

            var excludeEndHours = 0;
            var excludeEndMinutes = 0;
            if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo))
            {
                var excludeEndTimeSpan = ParseTime(Settings.ExcludeTradingTimeTo);
                excludeEndHours = excludeEndTimeSpan.Hours;
                excludeEndMinutes = excludeEndTimeSpan.Minutes;
            }

            // Here "today" means the pickup date equals the server date. Other days start at
            // opening time and skip the current-time limits below.
            var todaySelected = (ShippingOption.PickupDate.Date == ServerCurrentTime.Date);

            var selectedHours = ShippingOption.PickupDate.Hour;
            var selectedMinutes = ShippingOption.PickupDate.Minute;

            var realMinutes = 0;

            var interval = Settings.PickupTimeIncrement;
                        
            // The starting point is the opening time when the server time is before opening or
            // another day is chosen. Otherwise it is the current server time.
            if ((!string.IsNullOrEmpty(Settings.StartTradingTime) && ServerCurrentTime.TimeOfDay < new TimeSpan(startHours, startMinutes, 0)) || !todaySelected)
            {
                selectedHours = startHours;
                selectedMinutes = startMinutes;
            }
            else
            {
                selectedHours = ServerCurrentTime.Hour;
                selectedMinutes = ServerCurrentTime.Minute;
            }

            realMinutes = selectedMinutes;

            if (todaySelected)
            {
                // Only the hours are compared, so with an exclusion from 12 to 13 a start at 12:40
                // jumps to the exclusion end's hour and minute.
                if (!string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom) && !string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo))
                {
                    if (selectedHours >= excludeStartHours && selectedHours < excludeEndHours)
                    {
                        selectedHours = excludeEndHours;
                        selectedMinutes = excludeEndMinutes;
                    }
                }

                // if hours < current hours then reset to current hours
                if (new DateTime(ServerCurrentTime.Year, ServerCurrentTime.Month, ServerCurrentTime.Day, selectedHours, selectedMinutes, 0).Ticks < ServerCurrentTime.Ticks)
                {
                    selectedHours = ServerCurrentTime.Hour;
                    selectedMinutes = ServerCurrentTime.Minute;
                }

                realMinutes = selectedMinutes;

                // Rounds up to the interval, so with 15, minute 07 becomes 15 and 50 becomes 60.
                // The carry loop below turns 60 into the next hour. Minute 0 is left alone.
                if (selectedMinutes != 0 && selectedMinutes % interval != 0)
                {
                    selectedMinutes = interval * ((selectedMinutes / interval) + 1);
                }
            }

            // Adds the extra minutes and carries whole hours, so 10:50 plus 20 gives 70 minutes,
            // which becomes 11:10.
            selectedMinutes = selectedMinutes + Settings.PickupTimeAdditional;

            while (selectedMinutes >= 60)
            {
                selectedHours++;
                selectedMinutes = selectedMinutes - 60;
            }

            // Offers hours from the start hour up to the closing hour inclusive, or to 23, padding
            // hours below 10 as "07". On other days, hours inside the exclusion range are left
            // out. A start hour of 24 or more yields an empty list.
            for (var i = selectedHours; i < 24; i++)
            {
                if (!string.IsNullOrEmpty(Settings.EndTradingTime) && i > endHours)
                {
                    break;
                }

                if (i >= 0 && i < 10)
                {
                    if (todaySelected)
                    {
                        if (i >= selectedHours)
                        {
                            lstHour.Add("0" + i.ToString());
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom) || string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo) || i < excludeStartHours || i >= excludeEndHours)
                        {
                            lstHour.Add("0" + i.ToString());
                        }
                    }
                }
                else
                {
                    if (todaySelected)
                    {
                        if (i >= selectedHours)
                        {
                            lstHour.Add(i.ToString());
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(Settings.ExcludeTradingTimeFrom) || string.IsNullOrEmpty(Settings.ExcludeTradingTimeTo) || i < excludeStartHours || i >= excludeEndHours)
                        {
                            lstHour.Add(i.ToString());
                        }
                    }
                }
            }

            // The first minute is the start minute itself unless it is 0. Later entries step by
            // the interval and stay below 60. With start 10 and interval 15 this gives 10, 25, 40
            // and 55. Start 0 gives 15, 30 and 45, so minute 0 is not offered. The same minutes
            // are offered for every hour.
            var firstMinute = true;
            while (selectedMinutes < 60)
            {
                if (!firstMinute || selectedMinutes == 0)
                {
                    selectedMinutes += interval;
                }

                if (selectedMinutes >= 60)
                {
                    break;
                }

                if (selectedMinutes > 0 && selectedMinutes < 10)
                {
                    lstMinute.Add("0" + selectedMinutes.ToString());
                }
                else
                {
                    lstMinute.Add(selectedMinutes.ToString());
                }

                firstMinute = false;
            }

            // Set Pickup Time
            AvailableTime.Add(lstHour);
            AvailableTime.Add(lstMinute);

            // Copies the lists into the collections created in the constructor, so holders of
            // those instances see the new values.
            InitialAvailableHours.Clear();
            InitialAvailableHours.AddRange(lstHour);

            InitialAvailableMinute.Clear();
            InitialAvailableMinute.AddRange(lstMinute);

            // The empty lists are already published before this alert. PickupTime and
            // SelectedTimeString keep their earlier values.
            if (lstHour.Count == 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Checkout Error - Set PickupTime", "There is no pickup time left on this date. Please choose another date.", "OK");
                return;
            }

            ShippingOption.PickupTime = lstHour.First() + ":" + lstMinute.First();
            var actualPickupTime = lstHour.First() + ":" + lstMinute.First();
            int hour = 0;
            Int32.TryParse(lstHour.First(), out hour);
            // Only the designator depends on the hour; the digits stay in 24-hour form, so hour 14
            // gives "14:15 PM".
            if (hour < 12)
            {
                actualPickupTime += " AM";
            }
            else
            {
                actualPickupTime += " PM";
            }

            SelectedTimeString = actualPickupTime;
        }

        /// <summary>
        /// Matches the Day enum name without regard to case and opens the first match only. Unknown
        /// or empty names do nothing, and other days' pickers are not closed.
        /// </summary>
        async Task OpenRecurringTimePickupCommand(string day)
        {
            if (!string.IsNullOrEmpty(day))
            {
                var pickupOption = RecurringOptions.Where(p => p.Day.ToString().ToLower() == day.ToLower()).FirstOrDefault();
                if (pickupOption != null)
                {
                    pickupOption.OpenRecurringTimePickup = true;
                }
            }
        }

        /// <summary>
        /// Tries the seven days after sourceDate and keeps its time of day. The first day whose
        /// store value parses as true and is not disabled wins. An open but disabled day restarts
        /// the search from that day. When no day in the seven is open, sourceDate plus seven days
        /// is returned.
        /// </summary>
        DateTime GetNextAllowedDate(DateTime sourceDate)
        {
            var allowedDate = sourceDate;
            for (var i = 1; i <= 7; i++)
            {
                allowedDate = sourceDate.AddDays(i);

                var storeOpening = ShippingOption.StoreOpenDays.GetType().GetProperty(allowedDate.DayOfWeek.ToString()).GetValue(ShippingOption.StoreOpenDays);

                if (storeOpening != null)
                {
                    bool isOpenForBusiness = false;
                    bool.TryParse(storeOpening.ToString(), out isOpenForBusiness);

                    if (isOpenForBusiness)
                    {
                        if (!DisabledDates.Any(x => x.Date == allowedDate.Date))
                        {
                            break;
                        }

                        return GetNextAllowedDate(allowedDate);
                    }
                }
            }

            return allowedDate;
        }

        /// <summary>
        /// Splits "hours:minutes", adds both to today's midnight and returns the time of day, so
        /// "17:30" gives 17:30:00 and "9:5" gives 09:05:00. Text without exactly one colon gives
        /// zero, and a part that fails to parse counts as 0.
        /// </summary>
        public TimeSpan ParseTime(string time)
        {
            var result = DateTime.Today;
            var strTime = time.Split(':');
            if (strTime.Length == 2)
            {
                float hours = 0;
                float.TryParse(strTime[0], out hours);
                result = result.AddHours(hours);

                float minutes = 0;
                float.TryParse(strTime[1], out minutes);
                result = result.AddMinutes(minutes);
            }

            return result.TimeOfDay;
        }
    }
}
