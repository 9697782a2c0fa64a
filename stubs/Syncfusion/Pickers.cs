// Stand-in for Syncfusion.SfPicker.XForms, Syncfusion.SfCalendar.XForms, Syncfusion.SfNumericUpDown.XForms and Syncfusion.Pickers.XForms (SfTimePicker).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode
    {
        Default, Dialog
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public class SfPicker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Sf.Prop<SfPicker, object>(nameof(ItemsSource));
        public static readonly BindableProperty SelectedItemProperty = Sf.Prop<SfPicker, object>(nameof(SelectedItem), null,
            (p, o, n) => p.SelectionChanged?.Invoke(p, new SelectionChangedEventArgs { OldValue = o, NewValue = n }), true);
        public static readonly BindableProperty IsOpenProperty = Sf.Prop<SfPicker, bool>(nameof(IsOpen), false, (p, o, n) => p._openValue = p.SelectedItem, true);
        public static readonly BindableProperty ColumnHeaderTextProperty = Sf.Prop<SfPicker, object>(nameof(ColumnHeaderText));
        public static readonly BindableProperty HeaderTextProperty = Sf.Prop<SfPicker, string>(nameof(HeaderText));

        private object _openValue;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<SelectionChangedEventArgs> OkButtonClicked;
        public event EventHandler<SelectionChangedEventArgs> CancelButtonClicked;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public object ColumnHeaderText { get => GetValue(ColumnHeaderTextProperty); set => SetValue(ColumnHeaderTextProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        /// <summary>
        /// PickerMode and the three Show flags are plain properties with no BindableProperty behind
        /// them, so they cannot be bound and raise no change notification; Syncfusion's SfPicker
        /// backs each of them with a bindable property.
        /// </summary>
        public PickerMode PickerMode { get; set; }
        public bool ShowHeader { get; set; } = true;
        public bool ShowFooter { get; set; }
        public bool ShowColumnHeader { get; set; }

        public bool Select(params string[] values)
        {
            for (var i = 0; i < values.Length; i++)
            {
                var columns = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                var multi = columns.Count > 0 && columns.All(c => c is IEnumerable && !(c is string));
                var column = multi ? ((IEnumerable)columns.ElementAtOrDefault(i))?.Cast<object>() : columns;
                var item = column?.FirstOrDefault(x => x?.ToString() == values[i]);
                if (item == null)
                {
                    return false;
                }
                if (!multi)
                {
                    SelectedItem = item;
                    return true;
                }
                var current = (SelectedItem as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                SelectedItem = new ObservableCollection<object>(columns.Select((c, j) => j == i ? item : current.ElementAtOrDefault(j) ?? ((IEnumerable)c).Cast<object>().FirstOrDefault()));
            }
            return true;
        }

        public void PressOk()
        {
            OkButtonClicked?.Invoke(this, new SelectionChangedEventArgs { OldValue = _openValue, NewValue = SelectedItem });
            IsOpen = false;
        }

        public void PressCancel()
        {
            CancelButtonClicked?.Invoke(this, new SelectionChangedEventArgs { OldValue = _openValue, NewValue = SelectedItem });
            IsOpen = false;
        }
    }
}

namespace Syncfusion.SfCalendar.XForms
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public IList<DateTime> DateAdded { get; internal set; }
        public IList<DateTime> DateRemoved { get; internal set; }
    }

    public class MonthCellLoadedEventArgs : EventArgs
    {
        public DateTime Date { get; internal set; }
    }

    public class MonthViewSettings
    {
        public Color DateSelectionColor { get; set; }
        public Color TodayTextColor { get; set; }
        public Color BlackoutColor { get; set; }
    }

    public class SfCalendar : View
    {
        public static readonly BindableProperty SelectedDateProperty = Sf.Prop<SfCalendar, DateTime?>(nameof(SelectedDate), null, null, true);
        public static readonly BindableProperty MinDateProperty = Sf.Prop<SfCalendar, DateTime>(nameof(MinDate), DateTime.MinValue);
        public static readonly BindableProperty MaxDateProperty = Sf.Prop<SfCalendar, DateTime>(nameof(MaxDate), DateTime.MaxValue);
        public static readonly BindableProperty BlackoutDatesProperty = Sf.Prop<SfCalendar, List<DateTime>>(nameof(BlackoutDates));

        private DateTime _month;
        private bool _loaded;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<MonthCellLoadedEventArgs> OnMonthCellLoaded;

        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public DateTime MinDate { get => (DateTime)GetValue(MinDateProperty); set => SetValue(MinDateProperty, value); }
        public DateTime MaxDate { get => (DateTime)GetValue(MaxDateProperty); set => SetValue(MaxDateProperty, value); }
        public List<DateTime> BlackoutDates { get => (List<DateTime>)GetValue(BlackoutDatesProperty); set => SetValue(BlackoutDatesProperty, value); }
        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        public override IEnumerable<Element> LogicalChildren
        {
            get
            {
                Sf.WhenOnScreen(this, ref _loaded, () => LoadMonth(SelectedDate ?? (DateTime.Today < MinDate ? MinDate : DateTime.Today)));
                return Enumerable.Empty<Element>();
            }
        }

        public bool SelectDate(DateTime date)
        {
            date = date.Date;
            if (date.Year != _month.Year || date.Month != _month.Month)
            {
                LoadMonth(date);
            }
            if (date < MinDate.Date || date > MaxDate.Date || BlackoutDates?.Any(d => d.Date == date) == true)
            {
                return false;
            }
            var old = SelectedDate;
            SelectedDate = date;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { DateAdded = new List<DateTime> { date }, DateRemoved = old.HasValue ? new List<DateTime> { old.Value } : null });
            return true;
        }

        private void LoadMonth(DateTime date)
        {
            _month = new DateTime(date.Year, date.Month, 1);
            for (var day = _month; day.Month == _month.Month; day = day.AddDays(1))
            {
                OnMonthCellLoaded?.Invoke(this, new MonthCellLoadedEventArgs { Date = day });
            }
        }
    }
}

namespace Syncfusion.SfNumericUpDown.XForms
{
    public enum SpinButtonAlignment
    {
        Right, Left, Both
    }

    public enum ValueChangeMode
    {
        OnLostFocus, OnKeyFocus
    }

    public class ValueEventArgs : EventArgs
    {
        public object Value { get; internal set; }
    }

    public class UpDownButtonSettings : View
    {
        public static readonly BindableProperty ButtonViewProperty = Sf.Prop<UpDownButtonSettings, View>("ButtonView");
    }

    public class SfNumericUpDown : View
    {
        public static readonly BindableProperty ValueProperty = Sf.Prop<SfNumericUpDown, object>(nameof(Value), 0d,
            (s, o, n) => s.ValueChanged?.Invoke(s, new ValueEventArgs { Value = n }), true);
        public static readonly BindableProperty IncrementButtonSettingsProperty = Sf.Prop<SfNumericUpDown, UpDownButtonSettings>("IncrementButtonSettings");
        public static readonly BindableProperty DecrementButtonSettingsProperty = Sf.Prop<SfNumericUpDown, UpDownButtonSettings>("DecrementButtonSettings");

        public event EventHandler<ValueEventArgs> ValueChanged;

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        /// <summary>
        /// Minimum, Maximum and the settings below are plain properties here, so they cannot be
        /// bound and raise no change notification; Syncfusion's SfNumericUpDown backs them with
        /// bindable properties.
        /// </summary>
        public double Minimum { get; set; } = double.MinValue;
        public double Maximum { get; set; } = double.MaxValue;
        public int MaximumDecimalDigits { get; set; } = 2;
        public double StepValue { get; set; } = 1d;
        public bool AutoReverse { get; set; }
        public bool SelectAllOnFocus { get; set; }
        public SpinButtonAlignment SpinButtonAlignment { get; set; }
        public ValueChangeMode ValueChangeMode { get; set; }

        public void Enter(double value)
        {
            value = Math.Round(Math.Clamp(value, Minimum, Maximum), MaximumDecimalDigits);
            Value = Convert.ChangeType(value, Value?.GetType() ?? typeof(double));
        }
    }
}

namespace Syncfusion.XForms.Pickers
{
    public enum PickerMode
    {
        Default, Dialog
    }

    public class DateChangedEventArgs : EventArgs
    {
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public class TimeChangedEventArgs : EventArgs
    {
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public class SfTimePicker : View
    {
        public static readonly BindableProperty TimeProperty = Sf.Prop<SfTimePicker, TimeSpan>(nameof(Time), default,
            (t, o, n) => t.TimeSelected?.Invoke(t, new TimeChangedEventArgs { OldValue = o, NewValue = n }), true);
        public static readonly BindableProperty IsOpenProperty = Sf.Prop<SfTimePicker, bool>(nameof(IsOpen), false, null, true);
        public static readonly BindableProperty MinuteIntervalProperty = Sf.Prop<SfTimePicker, int>(nameof(MinuteInterval), 1);

        public event EventHandler<TimeChangedEventArgs> TimeSelected;

        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public int MinuteInterval { get => (int)GetValue(MinuteIntervalProperty); set => SetValue(MinuteIntervalProperty, value); }
        public PickerMode PickerMode { get; set; }
        public Color HeaderBackgroundColor { get; set; }
        public Color HeaderTextColor { get; set; }
    }
}
