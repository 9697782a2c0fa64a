// Stand-in for Syncfusion.Buttons.XForms, Syncfusion.Core.XForms (SfBorder), Syncfusion.SfBadgeView.XForms, Syncfusion.SfBusyIndicator.XForms and Syncfusion.SfBarcode.XForms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : View
    {
        public static readonly BindableProperty TextProperty = Sf.Prop<SfButton, string>(nameof(Text));
        public static readonly BindableProperty CommandProperty = Sf.Prop<SfButton, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = Sf.Prop<SfButton, object>(nameof(CommandParameter));
        public static readonly BindableProperty ImageSourceProperty = Sf.Prop<SfButton, ImageSource>(nameof(ImageSource));
        public static readonly BindableProperty ShowIconProperty = Sf.Prop<SfButton, bool>(nameof(ShowIcon));
        public static readonly BindableProperty ImageWidthProperty = Sf.Prop<SfButton, double>(nameof(ImageWidth), 18d);
        public static readonly BindableProperty TextColorProperty = Sf.Prop<SfButton, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = Sf.Prop<SfButton, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = Sf.Prop<SfButton, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = Sf.Prop<SfButton, string>(nameof(FontFamily));
        public static readonly BindableProperty BorderColorProperty = Sf.Prop<SfButton, Color>(nameof(BorderColor));
        public static readonly BindableProperty BorderWidthProperty = Sf.Prop<SfButton, double>(nameof(BorderWidth));
        public static readonly BindableProperty CornerRadiusProperty = Sf.Prop<SfButton, Thickness>(nameof(CornerRadius));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = Sf.Prop<SfButton, TextAlignment>(nameof(HorizontalTextAlignment), TextAlignment.Center);

        public event EventHandler Clicked;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public bool ShowIcon { get => (bool)GetValue(ShowIconProperty); set => SetValue(ShowIconProperty, value); }
        public double ImageWidth { get => (double)GetValue(ImageWidthProperty); set => SetValue(ImageWidthProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }

        public virtual void SendClicked()
        {
            if (!IsEnabled)
            {
                return;
            }
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true)
            {
                Command.Execute(CommandParameter);
            }
        }
    }

    public class ToggleButton : SfButton
    {
        public static readonly BindableProperty IsCheckedProperty = Sf.Prop<ToggleButton, bool>(nameof(IsChecked), false,
            (b, o, n) => b.StateChanged?.Invoke(b, new StateChangedEventArgs { IsChecked = (bool)n }), true);

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        public override void SendClicked()
        {
            if (IsEnabled)
            {
                IsChecked = !IsChecked;
            }
            base.SendClicked();
        }
    }

    public class SfCheckBox : ToggleButton
    {
        public static new readonly BindableProperty CornerRadiusProperty = Sf.Prop<SfCheckBox, double>(nameof(CornerRadius));

        public new double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        /// <summary>
        /// CheckedColor and UncheckedColor are plain properties here, so bindings and styles cannot
        /// set them, whereas Syncfusion declares both as bindable properties.
        /// </summary>
        public Color CheckedColor { get; set; }
        public Color UncheckedColor { get; set; }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public bool IsChecked { get; internal set; }
    }

    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Sf.Prop<SfSegmentedControl, IEnumerable>(nameof(ItemsSource), null, (b, o, n) => b.Realise());
        public static readonly BindableProperty SelectedIndexProperty = Sf.Prop<SfSegmentedControl, int>(nameof(SelectedIndex), -1,
            (b, o, n) => b.SelectionChanged?.Invoke(b, new SelectionChangedEventArgs { Index = (int)n, Value = b.ItemsSource?.Cast<object>().ElementAtOrDefault((int)n) }), true);

        private List<Label> _segments = new List<Label>();

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        public override IEnumerable<Element> LogicalChildren => _segments;

        /// <summary>
        /// Realise only turns each item into a Label, and nothing handles touch, so SelectedIndex
        /// changes only when it is set; the Syncfusion control also sets it when the user taps a
        /// segment.
        /// </summary>
        private void Realise()
        {
            _segments.ForEach(s => s.Parent = null);
            _segments = (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select(i => new Label { Text = i?.ToString(), Parent = this }).ToList();
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
        public object Value { get; internal set; }
    }
}

namespace Syncfusion.XForms.Border
{
    public class SfBorder : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = Sf.Prop<SfBorder, Thickness>(nameof(CornerRadius));

        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        /// <summary>
        /// BorderColor and BorderWidth are plain properties that nothing draws, while the
        /// Syncfusion border binds them and paints the outline.
        /// </summary>
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
    }
}

namespace Syncfusion.XForms.BadgeView
{
    public enum BadgeType
    {
        None, Primary, Secondary, Success, Error, Warning, Info, Light, Dark
    }

    public class BadgeSetting : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty = Sf.Prop<BadgeSetting, Color>(nameof(BackgroundColor));

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public BadgeType BadgeType { get; set; } = BadgeType.Primary;
        public Thickness CornerRadius { get; set; }
        public Point Offset { get; set; }
        public double FontSize { get; set; }
    }

    /// <summary>
    /// The badge is a Label kept only as a logical child while BadgeText is non-empty, and
    /// BadgeSettings are stored but never applied to it; Syncfusion draws the badge using those
    /// settings.
    /// </summary>
    public class SfBadgeView : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty = Sf.Prop<SfBadgeView, string>(nameof(BadgeText), null, (b, o, n) => b._badge.Text = (string)n);

        private readonly Label _badge = new Label();
        private BadgeSetting _settings;

        public SfBadgeView()
        {
            _badge.Parent = this;
        }

        public string BadgeText { get => (string)GetValue(BadgeTextProperty); set => SetValue(BadgeTextProperty, value); }

        public BadgeSetting BadgeSettings
        {
            get => _settings;
            set
            {
                _settings = value;
                Sf.Inherit(value, BindingContext);
            }
        }

        public override IEnumerable<Element> LogicalChildren => string.IsNullOrEmpty(BadgeText) ? base.LogicalChildren : base.LogicalChildren.Append(_badge);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Sf.Inherit(_settings, BindingContext);
        }
    }
}

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes
    {
        Box, Cupertino, DualRing, SingleCircle
    }

    /// <summary>
    /// No animation is drawn here; IsBusy and AnimationType are only stored, whereas the Syncfusion
    /// control shows the chosen animation while busy.
    /// </summary>
    public class SfBusyIndicator : View
    {
        public static readonly BindableProperty IsBusyProperty = Sf.Prop<SfBusyIndicator, bool>(nameof(IsBusy), true);

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public AnimationTypes AnimationType { get; set; }
        public string Title { get; set; }
        public Color TextColor { get; set; }
        public double ViewBoxWidth { get; set; }
        public double ViewBoxHeight { get; set; }
    }
}

namespace Syncfusion.SfBarcode.XForms
{
    public enum BarcodeSymbolType
    {
        QRCode, Code128, Code39, DataMatrix
    }

    public class Barcode2DSettings : BindableObject
    {
        public static readonly BindableProperty XDimensionProperty = Sf.Prop<Barcode2DSettings, double>(nameof(XDimension), 1d);

        public double XDimension { get => (double)GetValue(XDimensionProperty); set => SetValue(XDimensionProperty, value); }
    }

    public class QRBarcodeSettings : Barcode2DSettings
    {
    }

    /// <summary>
    /// No symbol is drawn here; Text, Symbology and SymbologySettings are only stored, whereas the
    /// Syncfusion control renders the encoded barcode.
    /// </summary>
    public class SfBarcode : View
    {
        public static readonly BindableProperty TextProperty = Sf.Prop<SfBarcode, string>(nameof(Text));

        private Barcode2DSettings _settings;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public BarcodeSymbolType Symbology { get; set; }
        public bool ShowText { get; set; } = true;

        public Barcode2DSettings SymbologySettings
        {
            get => _settings;
            set
            {
                _settings = value;
                Sf.Inherit(value, BindingContext);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Sf.Inherit(_settings, BindingContext);
        }
    }
}
