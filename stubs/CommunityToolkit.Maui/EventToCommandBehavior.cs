// Stand-in for the CommunityToolkit.Maui package (not served by any registry here): the behavior that
// runs a command when an event of its view fires. It takes over its view's BindingContext, as the
// toolkit's behaviors do, so that `Command="{Binding ...}"` binds against the view's context.
using System.Reflection;
using System.Windows.Input;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Behaviors;

public class EventToCommandBehavior : Behavior<VisualElement>
{
    /// <summary>
    /// EventName has no change callback in this stub, so the event is looked up only once, when the
    /// behavior is attached; in the toolkit, setting EventName on an attached behavior moves the
    /// handler to the new event.
    /// </summary>
    public static readonly BindableProperty EventNameProperty =
        BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

    static readonly MethodInfo OnEventMethod =
        typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

    VisualElement view;
    EventInfo eventInfo;
    Delegate handler;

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

    /// <summary>Passed to the command; when null, the event's arguments are passed instead.</summary>
    public object CommandParameter
    {
        get => (object)GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        view = bindable;
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnViewBindingContextChanged;

        eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: {bindable.GetType().Name} has no event '{EventName}'.");
        handler = OnEventMethod.CreateDelegate(eventInfo.EventHandlerType, this);
        eventInfo.AddEventHandler(bindable, handler);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        if (eventInfo != null && handler != null)
            eventInfo.RemoveEventHandler(bindable, handler);
        bindable.BindingContextChanged -= OnViewBindingContextChanged;
        eventInfo = null;
        handler = null;
        view = null;
        BindingContext = null;
        base.OnDetachingFrom(bindable);
    }

    void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = view?.BindingContext;

    void OnEvent(object sender, EventArgs eventArgs)
    {
        var command = Command;
        object parameter = CommandParameter ?? eventArgs;
        if (command != null && command.CanExecute(parameter))
            command.Execute(parameter);
    }
}
