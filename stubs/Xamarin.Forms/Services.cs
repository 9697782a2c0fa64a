// Stand-in for Xamarin.Forms: device threading, dependency service, messaging, commands, templates, behaviors, styles and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        public const string UWP = "UWP";

        /// <summary>
        /// Fixed to Android whatever the host is, while Xamarin.Forms reports the platform the app
        /// is actually running on.
        /// </summary>
        public static string RuntimePlatform => Android;

        public static SynchronizationContext MainThreadContext { get; set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            var context = MainThreadContext;
            // With no MainThreadContext set, the action runs at once on the calling thread.
            // Xamarin.Forms always queues it to the UI thread to run later.
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return Run(() =>
            {
                action();
                return Task.FromResult(true);
            });
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return Run(async () =>
            {
                await funcTask();
                return true;
            });
        }

        static Task<T> Run<T>(Func<Task<T>> work)
        {
            var context = MainThreadContext;
            if (context == null || SynchronizationContext.Current == context)
            {
                try
                {
                    return work();
                }
                catch (Exception exception)
                {
                    return Task.FromException<T>(exception);
                }
            }
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            context.Post(async _ =>
            {
                try
                {
                    completion.SetResult(await work());
                }
                catch (Exception exception)
                {
                    completion.SetException(exception);
                }
            }, null);
            return completion.Task;
        }
    }

    public enum DependencyFetchTarget
    {
        GlobalInstance,
        NewInstance
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly List<(Type Service, Type Implementor)> s_registered = new List<(Type, Type)>();
        static readonly Dictionary<Type, object> s_instances = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> s_scanned = new HashSet<Assembly>();

        public static void Register<T>() where T : class
        {
            Register(typeof(T), typeof(T));
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            Register(typeof(T), typeof(TImpl));
        }

        public static T Resolve<T>(DependencyFetchTarget fallbackFetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            return Get<T>(fallbackFetchTarget);
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (s_registered)
            {
                var implementor = Find(typeof(T));
                if (implementor == null)
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(s_scanned.Add))
                    {
                        foreach (var attribute in assembly.GetCustomAttributes<DependencyAttribute>())
                        {
                            s_registered.Add((attribute.Implementor, attribute.Implementor));
                        }
                    }
                    implementor = Find(typeof(T));
                }
                if (implementor == null)
                {
                    return null;
                }
                if (fetchTarget == DependencyFetchTarget.NewInstance)
                {
                    return (T)Activator.CreateInstance(implementor, true);
                }
                if (!s_instances.TryGetValue(implementor, out var instance))
                {
                    s_instances[implementor] = instance = Activator.CreateInstance(implementor, true);
                }
                return (T)instance;
            }
        }

        static void Register(Type service, Type implementor)
        {
            lock (s_registered)
            {
                s_registered.Insert(0, (service, implementor));
            }
        }

        static Type Find(Type service)
        {
            return s_registered.FirstOrDefault(r => r.Service == service).Implementor ?? s_registered.FirstOrDefault(r => service.IsAssignableFrom(r.Implementor)).Implementor;
        }
    }

    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public object Subscriber;
            public string Key;
            public object Source;
            public Action<object, object> Callback;
        }

        /// <summary>
        /// Subscribers are held by strong references here, so an object stays reachable until it
        /// unsubscribes. Xamarin.Forms holds subscribers weakly.
        /// </summary>
        static readonly List<Subscription> s_subscriptions = new List<Subscription>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Send(Key<TSender, TArgs>(message), sender, args);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Send(Key<TSender, Subscription>(message), sender, null);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            Subscribe(subscriber, Key<TSender, TArgs>(message), source, (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Subscribe(subscriber, Key<TSender, Subscription>(message), source, (s, a) => callback((TSender)s));
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Unsubscribe(subscriber, Key<TSender, TArgs>(message));
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Unsubscribe(subscriber, Key<TSender, Subscription>(message));
        }

        static string Key<TSender, TArgs>(string message) => message + "|" + typeof(TSender).FullName + "|" + typeof(TArgs).FullName;

        static void Subscribe(object subscriber, string key, object source, Action<object, object> callback)
        {
            lock (s_subscriptions)
            {
                s_subscriptions.Add(new Subscription { Subscriber = subscriber, Key = key, Source = source, Callback = callback });
            }
        }

        static void Unsubscribe(object subscriber, string key)
        {
            lock (s_subscriptions)
            {
                s_subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Key == key);
            }
        }

        static void Send(string key, object sender, object args)
        {
            Subscription[] matching;
            lock (s_subscriptions)
            {
                matching = s_subscriptions.Where(s => s.Key == key && (s.Source == null || s.Source == sender)).ToArray();
            }
            foreach (var subscription in matching)
            {
                bool live;
                lock (s_subscriptions)
                {
                    live = s_subscriptions.Contains(subscription);
                }
                if (live)
                {
                    subscription.Callback(sender, args);
                }
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public Command(Action execute, Func<bool> canExecute = null) : this(o => execute(), canExecute == null ? null : o => canExecute())
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);

        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        internal static bool Run(VisualElement element, ICommand command, object parameter)
        {
            if (!element.IsEnabled || command?.CanExecute(parameter) == false)
            {
                return false;
            }
            command?.Execute(parameter);
            return true;
        }
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute, Func<T, bool> canExecute = null) : base(o =>
        {
            if (Valid(o))
            {
                execute((T)o);
            }
        }, o => Valid(o) && (canExecute == null || canExecute((T)o)))
        {
        }

        static bool Valid(object parameter) => parameter is T || (parameter == null && default(T) == null);
    }

    public class DataTemplate : IDataTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate;
        }

        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        public Func<object> LoadTemplate { get; set; }

        public object CreateContent() => LoadTemplate?.Invoke();
    }

    public abstract class Behavior : BindableObject
    {
        /// <summary>
        /// No checks are made before OnAttachedTo runs. Xamarin.Forms throws
        /// InvalidOperationException when a behavior is already attached, or when the object is not
        /// of its associated type.
        /// </summary>
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);

        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            OnDetachingFrom((T)bindable);
            base.OnDetachingFrom(bindable);
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style()
        {
        }

        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal IEnumerable<Setter> AllSetters => (BasedOn?.AllSetters ?? Enumerable.Empty<Setter>()).Concat(Setters.Where(s => s.Property != null));
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        public object this[string key]
        {
            get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set => _items[key] = value;
        }

        public void Add(string key, object value) => _items[key] = value;

        public void Add(Style implicitStyle) => _items[implicitStyle.TargetType.FullName] = implicitStyle;

        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);

        public bool ContainsKey(string key) => TryGetValue(key, out _);

        public bool TryGetValue(string key, out object value)
        {
            if (_items.TryGetValue(key, out value))
            {
                return true;
            }
            foreach (var merged in MergedDictionaries.Reverse())
            {
                if (merged.TryGetValue(key, out value))
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
