// Stand-in for Xamarin.Forms: the element tree (parents, names, resources, styles, behaviors) and the base views and layouts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        Element _parent;
        Dictionary<BindableProperty, string> _dynamicResources;

        public string AutomationId { get; set; }
        public string ClassId { get; set; }
        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value)
                {
                    return;
                }
                OnPropertyChanging();
                _parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                RefreshResources();
                OnParentSet();
                OnPropertyChanged();
            }
        }

        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        internal virtual IEnumerable<BindableObject> ContextChildren => LogicalChildren;

        internal virtual ResourceDictionary OwnResources => null;

        public object FindByName(string name)
        {
            for (var element = this; element != null; element = element.Parent)
            {
                if (NameScope.GetNameScope(element)?.FindByName(name) is object found)
                {
                    return found;
                }
            }
            return null;
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            (_dynamicResources ??= new Dictionary<BindableProperty, string>())[property] = key;
            RefreshResources();
        }

        protected virtual void OnParentSet()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in ContextChildren.ToList())
            {
                SetInheritedBindingContext(child, BindingContext);
            }
        }

        internal bool TryFindResource(string key, out object value)
        {
            for (var element = this; element != null; element = element.Parent)
            {
                if (element.OwnResources?.TryGetValue(key, out value) == true)
                {
                    return true;
                }
            }
            value = null;
            return Application.Current?.Resources.TryGetValue(key, out value) == true;
        }

        internal virtual void RefreshResources()
        {
            foreach (var pair in _dynamicResources?.ToList() ?? new List<KeyValuePair<BindableProperty, string>>())
            {
                if (TryFindResource(pair.Value, out var value))
                {
                    SetValueCore(pair.Key, value, Local, true);
                }
            }
            foreach (var child in LogicalChildren.ToList())
            {
                child.RefreshResources();
            }
        }

        internal static void Reparent(BindableObject owner, object oldChild, object newChild)
        {
            if (oldChild is Element old && old.Parent == owner)
            {
                old.Parent = null;
            }
            if (newChild is Element child)
            {
                child.Parent = (Element)owner;
            }
        }

        internal static IEnumerable<Element> One(Element element)
        {
            return element == null ? Enumerable.Empty<Element>() : new[] { element };
        }
    }

    public class ElementCollection<T> : Collection<T>
    {
        readonly Element _owner;

        public ElementCollection(Element owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element element)
            {
                element.Parent = _owner;
            }
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            Element.Reparent(_owner, item, null);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            items.ForEach(item => Element.Reparent(_owner, item, null));
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement));
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), propertyChanged: (b, o, n) => ((VisualElement)b).ApplyStyle());

        ResourceDictionary _resources;
        Collection<Behavior> _behaviors;
        Style _appliedStyle;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        public ResourceDictionary Resources
        {
            get => _resources ??= new ResourceDictionary();
            set => _resources = value;
        }

        internal override ResourceDictionary OwnResources => _resources;

        public IList<Behavior> Behaviors => _behaviors ??= new BehaviorCollection(this);

        /// <summary>
        /// Walks up the parents to the nearest NavigationPage, then tries MainPage, and otherwise
        /// gives null. In Xamarin.Forms, Navigation is never null, and pushing a page without any
        /// NavigationPage throws.
        /// </summary>
        public INavigation Navigation
        {
            get
            {
                for (Element element = this; element != null; element = element.Parent)
                {
                    if (element is NavigationPage page)
                    {
                        return page;
                    }
                }
                return Application.Current?.MainPage as NavigationPage;
            }
        }

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Always raises Focused and returns true, with no platform involved. In Xamarin.Forms,
        /// focus is requested from the native view, and the result tells whether the element really
        /// became focused.
        /// </summary>
        public bool Focus()
        {
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        internal override void RefreshResources()
        {
            ApplyStyle();
            base.RefreshResources();
        }

        void ApplyStyle()
        {
            var style = Style ?? FindImplicitStyle();
            if (style == _appliedStyle)
            {
                return;
            }
            foreach (var setter in _appliedStyle?.AllSetters ?? Enumerable.Empty<Setter>())
            {
                if (LayerOf(setter.Property) == Styled)
                {
                    ClearValue(setter.Property);
                }
            }
            _appliedStyle = style;
            foreach (var setter in style?.AllSetters ?? Enumerable.Empty<Setter>())
            {
                SetValueCore(setter.Property, setter.Value, Styled, true);
            }
        }

        Style FindImplicitStyle()
        {
            for (var type = GetType(); type != typeof(Element); type = type.BaseType)
            {
                if (TryFindResource(type.FullName, out var value) && value is Style style && (type == GetType() || style.ApplyToDerivedTypes))
                {
                    return style;
                }
            }
            return null;
        }

        sealed class BehaviorCollection : Collection<Behavior>
        {
            readonly BindableObject _owner;

            public BehaviorCollection(BindableObject owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, Behavior item)
            {
                base.InsertItem(index, item);
                item.AttachTo(_owner);
            }

            protected override void RemoveItem(int index)
            {
                var item = this[index];
                base.RemoveItem(index);
                item.DetachFrom(_owner);
            }
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View));

        ElementCollection<IGestureRecognizer> _gestureRecognizers;

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers => _gestureRecognizers ??= new ElementCollection<IGestureRecognizer>(this);

        internal override IEnumerable<BindableObject> ContextChildren => base.ContextChildren.Concat(_gestureRecognizers?.OfType<BindableObject>() ?? Enumerable.Empty<BindableObject>());
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout));

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> _children;

        protected Layout()
        {
            _children = CreateChildren();
        }

        public IList<T> Children => _children;

        public override IEnumerable<Element> LogicalChildren => _children;

        internal virtual ElementCollection<T> CreateChildren()
        {
            return new ElementCollection<T>(this);
        }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), propertyChanged: Reparent);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public override IEnumerable<Element> LogicalChildren => One(Content);
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), propertyChanged: Reparent);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public override IEnumerable<Element> LogicalChildren => One(Content);
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }
}
