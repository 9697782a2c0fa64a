// Stand-in for Syncfusion.SfPopupLayout.XForms (SfPopupLayout, PopupView, PopupStyle, the Android renderer) and Syncfusion.SfTabView.XForms (SfTabView, SfTabItem).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public class PopupStyle
    {
        public Color BorderColor { get; set; }
        public double BorderThickness { get; set; }
        public double CornerRadius { get; set; }
    }

    public class PopupView : View
    {
        public static readonly BindableProperty HeaderTemplateProperty = Sf.Prop<PopupView, DataTemplate>(nameof(HeaderTemplate));
        public static readonly BindableProperty ContentTemplateProperty = Sf.Prop<PopupView, DataTemplate>(nameof(ContentTemplate));
        public static readonly BindableProperty FooterTemplateProperty = Sf.Prop<PopupView, DataTemplate>(nameof(FooterTemplate));
        public static readonly BindableProperty ShowHeaderProperty = Sf.Prop<PopupView, bool>(nameof(ShowHeader), true);
        public static readonly BindableProperty ShowFooterProperty = Sf.Prop<PopupView, bool>(nameof(ShowFooter), true);
        public static readonly BindableProperty ShowCloseButtonProperty = Sf.Prop<PopupView, bool>(nameof(ShowCloseButton), true);
        public static readonly BindableProperty HeaderHeightProperty = Sf.Prop<PopupView, double>(nameof(HeaderHeight), 50d);
        public static readonly BindableProperty FooterHeightProperty = Sf.Prop<PopupView, double>(nameof(FooterHeight), 50d);
        public static readonly BindableProperty PopupStyleProperty = Sf.Prop<PopupView, PopupStyle>(nameof(PopupStyle));

        private List<View> _parts = new List<View>();

        public PopupView()
        {
            PopupStyle = new PopupStyle();
        }

        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
        public bool ShowCloseButton { get => (bool)GetValue(ShowCloseButtonProperty); set => SetValue(ShowCloseButtonProperty, value); }
        public double HeaderHeight { get => (double)GetValue(HeaderHeightProperty); set => SetValue(HeaderHeightProperty, value); }
        public double FooterHeight { get => (double)GetValue(FooterHeightProperty); set => SetValue(FooterHeightProperty, value); }
        public PopupStyle PopupStyle { get => (PopupStyle)GetValue(PopupStyleProperty); set => SetValue(PopupStyleProperty, value); }

        public override IEnumerable<Element> LogicalChildren => _parts;

        internal void Open()
        {
            var parts = new[] { ShowHeader ? HeaderTemplate : null, ContentTemplate, ShowFooter ? FooterTemplate : null };
            _parts = parts.Select(t => Sf.Realise(t, this)).Where(v => v != null).ToList();
        }

        internal void Close()
        {
            Sf.Drop(_parts);
            _parts = new List<View>();
        }
    }

    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = Sf.Prop<SfPopupLayout, bool>(nameof(IsOpen), false, (p, o, n) => p.Sync(), true);

        private PopupView _popupView;
        private bool _shown;

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        /// <summary>
        /// StaysOpen and ClosePopupOnBackButtonPressed are only stored and nothing here reads them,
        /// so neither a tap outside nor the back button ever closes the popup; in Syncfusion's
        /// SfPopupLayout these flags decide whether those actions dismiss it.
        /// </summary>
        public bool StaysOpen { get; set; }
        public bool ClosePopupOnBackButtonPressed { get; set; } = true;

        public PopupView PopupView
        {
            get => _popupView;
            set
            {
                if (_popupView != null)
                {
                    _popupView.Close();
                    _popupView.Parent = null;
                }
                _shown = false;
                _popupView = value;
                if (value != null)
                {
                    value.Parent = this;
                }
                Sync();
            }
        }

        public override IEnumerable<Element> LogicalChildren => _shown ? base.LogicalChildren.Append(_popupView) : base.LogicalChildren;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Sf.Inherit(_popupView, BindingContext);
        }

        public void Show()
        {
            IsOpen = true;
        }

        public void Dismiss()
        {
            IsOpen = false;
        }

        private void Sync()
        {
            var open = IsOpen && _popupView != null;
            if (open == _shown)
            {
                return;
            }
            _shown = open;
            if (open)
            {
                _popupView.Open();
            }
            else
            {
                _popupView?.Close();
            }
        }
    }
}

namespace Syncfusion.XForms.Android.PopupLayout
{
    public static class SfPopupLayoutRenderer
    {
        /// <summary>
        /// The body is empty, so this call sets up nothing; in the Syncfusion library it prepares
        /// the Android renderer that SfPopupLayout needs to display.
        /// </summary>
        public static void Init()
        {
        }
    }
}

namespace Syncfusion.XForms.TabView
{
    public enum TabHeaderPosition
    {
        Top, Bottom
    }

    public enum TabDisplayMode
    {
        Text, Image, ImageWithText, NoHeader
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
        public string Name { get; internal set; }
    }

    [ContentProperty(nameof(Content))]
    public class SfTabItem : View
    {
        public static readonly BindableProperty TitleProperty = Sf.Prop<SfTabItem, string>(nameof(Title));
        public static readonly BindableProperty ContentProperty = Sf.Prop<SfTabItem, View>(nameof(Content), null, (t, o, n) => t.Adopt((View)o, (View)n));
        public static readonly BindableProperty HeaderContentProperty = Sf.Prop<SfTabItem, View>(nameof(HeaderContent), null, (t, o, n) => t.Adopt((View)o, (View)n));
        public static readonly BindableProperty ImageSourceProperty = Sf.Prop<SfTabItem, ImageSource>(nameof(ImageSource));
        public static readonly BindableProperty TitleFontColorProperty = Sf.Prop<SfTabItem, Color>(nameof(TitleFontColor));
        public static readonly BindableProperty SelectionColorProperty = Sf.Prop<SfTabItem, Color>(nameof(SelectionColor));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public View HeaderContent { get => (View)GetValue(HeaderContentProperty); set => SetValue(HeaderContentProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public Color TitleFontColor { get => (Color)GetValue(TitleFontColorProperty); set => SetValue(TitleFontColorProperty, value); }
        public Color SelectionColor { get => (Color)GetValue(SelectionColorProperty); set => SetValue(SelectionColorProperty, value); }

        public override IEnumerable<Element> LogicalChildren
        {
            get
            {
                var selected = Parent is SfTabView tabs && tabs.Items.IndexOf(this) == tabs.SelectedIndex;
                return new[] { HeaderContent, selected ? Content : null }.Where(v => v != null);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Sf.Inherit(Content, BindingContext);
            Sf.Inherit(HeaderContent, BindingContext);
        }

        private void Adopt(View old, View view)
        {
            if (old?.Parent == this)
            {
                old.Parent = null;
            }
            if (view != null)
            {
                var context = view.BindingContext;
                view.Parent = this;
                if (context != null && view.BindingContext != context)
                {
                    view.BindingContext = context;
                }
            }
        }
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : View
    {
        public static readonly BindableProperty SelectedIndexProperty = Sf.Prop<SfTabView, int>(nameof(SelectedIndex), 0,
            (t, o, n) => t.SelectionChanged?.Invoke(t, new SelectionChangedEventArgs { Index = (int)n, Name = t.Items.ElementAtOrDefault((int)n)?.Title }), true);

        public SfTabView()
        {
            Items.CollectionChanged += (s, e) =>
            {
                foreach (var item in Items)
                {
                    item.Parent = this;
                }
            };
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public TabHeaderPosition TabHeaderPosition { get; set; }
        public TabDisplayMode DisplayMode { get; set; } = TabDisplayMode.ImageWithText;
        public double TabHeight { get; set; }
        public int VisibleHeaderCount { get; set; }

        public override IEnumerable<Element> LogicalChildren => Items;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
            {
                Sf.Inherit(item, BindingContext);
            }
        }
    }
}
