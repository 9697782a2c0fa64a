// Stand-in for Xamarin.Forms: name scopes, alerts, template and resource-loader internals, XAML attributes and interfaces.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        /// <summary>
        /// A name bound to an object of another type gives default here, whereas Xamarin.Forms
        /// casts the found object and throws InvalidCastException.
        /// </summary>
        public static T FindByName<T>(this Element element, string name)
        {
            return element.FindByName(name) is T found ? found : default;
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope));

        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public object FindByName(string name) => _names.TryGetValue(name, out var found) ? found : null;

        public void RegisterName(string name, object scopedElement) => _names[name] = scopedElement;

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (GetNameScope(bindable) == null)
            {
                bindable.SetValue(NameScopeProperty, value);
            }
        }
    }

    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    public static class ResourceLoader
    {
        public static bool IsEnabled => false;

        public static bool CanProvideContentFor(ResourceLoadingQuery query) => false;

        public sealed class ResourceLoadingQuery
        {
            public AssemblyName AssemblyName { get; set; }
            public string ResourcePath { get; set; }
            public object Instance { get; set; }
        }
    }

    public sealed class Alert
    {
        readonly TaskCompletionSource<bool> _answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal Alert(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }

        internal Task<bool> Task => _answer.Task;

        public void Answer(bool accepted)
        {
            lock (Alerts.Open)
            {
                Alerts.Open.Remove(this);
            }
            _answer.TrySetResult(accepted);
        }
    }

    public static class Alerts
    {
        public static List<Alert> Open { get; } = new List<Alert>();

        /// <summary>
        /// No dialog is shown; the alert waits in Open until Answer is called, and the returned
        /// task completes only then.
        /// </summary>
        internal static Task<bool> Show(string title, string message, string accept, string cancel)
        {
            var alert = new Alert(title, message, accept, cancel);
            lock (Open)
            {
                Open.Add(alert);
            }
            return alert.Task;
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }
}

namespace Xamarin.Forms.Xaml.Internals
{
    public static partial class XamlLoader
    {
        public static Func<Type, string> XamlFileProvider { get; internal set; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust
    {
        Pan,
        Resize,
        Unspecified
    }
}
