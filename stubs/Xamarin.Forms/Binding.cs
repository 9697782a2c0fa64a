// Stand-in for Xamarin.Forms: bindings along property paths, value converters and type conversion of bound values.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Only Mode and StringFormat exist in this stub, whereas Xamarin.Forms bindings also carry
    /// FallbackValue and TargetNullValue. Here a path that fails to resolve simply gives the target
    /// property's default value.
    /// </summary>
    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    sealed class BindingExpression
    {
        readonly Binding _binding;
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<Action> _unsubscribe = new List<Action>();
        object _leaf;
        PropertyInfo _leafProperty;

        internal BindingExpression(Binding binding, BindableObject target, BindableProperty property)
        {
            _binding = binding;
            _target = target;
            _property = property;
        }

        internal bool Contextual => _binding.Source == null && _property != BindableObject.BindingContextProperty;

        BindingMode Mode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

        internal void Apply()
        {
            Detach();
            var mode = Mode;
            var value = _binding.Source ?? _target.ContextFor(_property);
            var resolved = true;
            _leaf = null;
            // The path is split only on dots, and each part is looked up as a property name. An
            // indexer part such as Items[0], which Xamarin.Forms binding paths accept, therefore
            // never resolves here, and the target falls back to its default value.
            foreach (var part in (_binding.Path ?? ".").Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (value is INotifyPropertyChanged source && mode != BindingMode.OneTime)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
                        {
                            Apply();
                        }
                    };
                    source.PropertyChanged += handler;
                    _unsubscribe.Add(() => source.PropertyChanged -= handler);
                }
                var property = value == null ? null : TypeConversion.FindProperty(value.GetType(), part);
                if (property == null)
                {
                    resolved = false;
                    _leaf = null;
                    break;
                }
                _leaf = value;
                _leafProperty = property;
                value = property.GetValue(value);
            }
            if (mode == BindingMode.OneWayToSource)
            {
                Push(_target.GetValue(_property));
                return;
            }
            if (!resolved)
            {
                value = _property.DefaultValue;
            }
            else
            {
                if (_binding.Converter != null)
                {
                    value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
                }
                if (_binding.StringFormat != null)
                {
                    value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
                }
            }
            _target.SetValueCore(_property, value, BindableObject.Local, true);
        }

        internal void Push(object value)
        {
            var mode = Mode;
            if (_leaf == null || !_leafProperty.CanWrite || (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource))
            {
                return;
            }
            if (_binding.Converter != null)
            {
                value = _binding.Converter.ConvertBack(value, _leafProperty.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (TypeConversion.TryConvert(ref value, _leafProperty.PropertyType))
            {
                _leafProperty.SetValue(_leaf, value);
            }
        }

        internal void Detach()
        {
            foreach (var unsubscribe in _unsubscribe)
            {
                unsubscribe();
            }
            _unsubscribe.Clear();
        }
    }

    static class TypeConversion
    {
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }

        internal static bool TryConvert(ref object value, Type type)
        {
            if (value == null)
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            if (type.IsInstanceOfType(value))
            {
                return true;
            }
            try
            {
                var target = Nullable.GetUnderlyingType(type) ?? type;
                if (target == typeof(string))
                {
                    value = string.Format(CultureInfo.CurrentCulture, "{0}", value);
                    return true;
                }
                if (target.IsEnum)
                {
                    value = value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, value);
                    return true;
                }
                if (value is string text && target.GetCustomAttribute<TypeConverterAttribute>() is TypeConverterAttribute attribute)
                {
                    value = ((TypeConverter)Activator.CreateInstance(attribute.ConverterType)).ConvertFromInvariantString(text);
                    return true;
                }
                if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal)))
                {
                    value = System.Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
                    return true;
                }
                const BindingFlags statics = BindingFlags.Public | BindingFlags.Static;
                foreach (var method in target.GetMethods(statics).Concat(value.GetType().GetMethods(statics)))
                {
                    if (method.Name != "op_Implicit" || !type.IsAssignableFrom(method.ReturnType))
                    {
                        continue;
                    }
                    var parameter = method.GetParameters()[0].ParameterType;
                    if (parameter.IsInstanceOfType(value))
                    {
                        value = method.Invoke(null, new[] { value });
                        return true;
                    }
                    if (parameter.IsPrimitive && value is IConvertible && !(value is string))
                    {
                        value = method.Invoke(null, new[] { System.Convert.ChangeType(value, parameter, CultureInfo.InvariantCulture) });
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
