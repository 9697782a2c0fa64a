/*
 * Attaches to a view, finds the event named by EventName through reflection and routes each firing
 * of it to Command. On attach it copies the view's binding context and follows later changes, so
 * Command bindings resolve against the same context as the view. EventName must be set before
 * attachment, because the handler is wired at that moment.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// Kept so OnDetachingFrom removes exactly the handler that was added.
        /// </summary>
        private EventInfo _eventInfo;
        private Delegate _eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(ConverterProperty);
            set => SetValue(ConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            // A name that matches no event returns null here, and the next line then throws.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            // Binds OnEvent to this instance as a delegate of the event's own handler type, so one
            // method serves any event whose arguments fit (object, object).
            _eventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _eventInfo.RemoveEventHandler(bindable, _eventHandler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // An explicit CommandParameter wins. Otherwise the event args go through Converter,
            // with the sender as its parameter, or pass unchanged when no converter is set.
            var parameter = CommandParameter ?? (Converter == null ? eventArgs : Converter.Convert(eventArgs, typeof(object), sender, null));
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
