// Stand-in for Xamarin.Forms: bindable objects and properties, with value layers (default, inherited, style, local).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        internal ValidateValueDelegate Validate;
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate Creator;

        BindableProperty()
        {
        }

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }

        /// <summary>
        /// Null names or types are not rejected, and a default value of the wrong type is not
        /// checked; Xamarin.Forms throws ArgumentNullException and ArgumentException in those
        /// cases.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DeclaringType = declaringType,
                DefaultValue = defaultValue == null && returnType.IsValueType ? Activator.CreateInstance(returnType) : defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Validate = validateValue,
                Changed = propertyChanged,
                Changing = propertyChanging,
                Coerce = coerceValue,
                Creator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            return Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal const int Inherited = 1, Styled = 2, Local = 3;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), propertyChanged: (b, o, n) => b.ContextChanged());

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        object _inherited;

        sealed class Slot
        {
            public object Value;
            public int Layer;
            public BindingExpression Binding;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
        {
            if (_slots.TryGetValue(property, out var slot))
            {
                return slot.Value;
            }
            return property.Creator == null ? property.DefaultValue : Get(property).Value;
        }

        public void SetValue(BindableProperty property, object value)
        {
            SetValueCore(property, value, Local, false);
        }

        public void ClearValue(BindableProperty property)
        {
            Get(property).Layer = 0;
            if (property == BindingContextProperty)
            {
                SetValueCore(property, _inherited, Inherited, true);
            }
            else
            {
                SetValueCore(property, property.Creator?.Invoke(this) ?? property.DefaultValue, 0, true);
            }
        }

        /// <summary>
        /// The binding is cast to Binding, so any other BindingBase fails the cast with
        /// InvalidCastException; Xamarin.Forms accepts any BindingBase here.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            var expression = new BindingExpression((Binding)binding, this, targetProperty);
            Get(targetProperty).Binding = expression;
            expression.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (_slots.TryGetValue(property, out var slot) && slot.Binding != null)
            {
                slot.Binding.Detach();
                slot.Binding = null;
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable._inherited = value;
            var slot = bindable.Get(BindingContextProperty);
            if (slot.Binding != null)
            {
                slot.Binding.Apply();
            }
            else
            {
                bindable.SetValueCore(BindingContextProperty, value, Inherited, true);
            }
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        internal object ContextFor(BindableProperty property)
        {
            return property == BindingContextProperty ? _inherited : BindingContext;
        }

        internal int LayerOf(BindableProperty property)
        {
            return _slots.TryGetValue(property, out var slot) ? slot.Layer : 0;
        }

        internal void SetValueCore(BindableProperty property, object value, int layer, bool fromBinding)
        {
            var slot = Get(property);
            if (layer < slot.Layer)
            {
                return;
            }
            if (!TypeConversion.TryConvert(ref value, property.ReturnType) || property.Validate?.Invoke(this, value) == false)
            {
                if (layer == Local && !fromBinding)
                {
                    throw new ArgumentException($"Value '{value}' is not valid for {property.PropertyName}.");
                }
                return;
            }
            if (property.Coerce != null)
            {
                value = property.Coerce(this, value);
            }
            slot.Layer = layer;
            var old = slot.Value;
            if (Equals(old, value))
            {
                return;
            }
            property.Changing?.Invoke(this, old, value);
            OnPropertyChanging(property.PropertyName);
            slot.Value = value;
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
            if (!fromBinding)
            {
                slot.Binding?.Push(value);
            }
        }

        Slot Get(BindableProperty property)
        {
            if (!_slots.TryGetValue(property, out var slot))
            {
                _slots[property] = slot = new Slot { Value = property.Creator != null ? property.Creator(this) : property.DefaultValue };
            }
            return slot;
        }

        void ContextChanged()
        {
            foreach (var slot in _slots.Values.Where(s => s.Binding != null && s.Binding.Contextual).ToList())
            {
                slot.Binding.Apply();
            }
            OnBindingContextChanged();
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
        {
            self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
        }
    }
}
