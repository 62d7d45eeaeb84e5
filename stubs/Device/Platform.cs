// Stand-in for the platform half of a phone: the UI thread's loop, its dispatcher, and the
// handlers that tie the app's window and pages to it. Nothing is drawn; Phone.cs shows the pages
// as text.

using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace Beldetro.Device;

/// <summary>
/// The device's one UI thread: work posted to it runs in order, and the async void work in
/// flight (OnAppearing, Clicked handlers, Command lambdas) is counted.
/// </summary>
sealed class Looper : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> queue = new();
    readonly Thread thread = Thread.CurrentThread;
    int operations;

    public static Looper? Current;

    public override void Post(SendOrPostCallback d, object? state) => queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (!IsDispatchRequired)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Post(s => { d(s); done.Set(); }, state);
        done.Wait();
    }

    public override void OperationStarted() => Interlocked.Increment(ref operations);

    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>
    /// Runs posted work until no async void work is in flight, no work waits for a pool thread and
    /// nothing more has arrived for a moment (a Task that nobody awaits is not counted, so its end
    /// is waited for that way).
    /// </summary>
    public void RunUntilIdle()
    {
        var limit = DateTime.UtcNow.AddSeconds(60);
        while (DateTime.UtcNow < limit)
        {
            if (queue.TryTake(out var work, operations > 0 ? 1000 : 250))
                work.Callback(work.State);
            else if (operations <= 0 && ThreadPool.PendingWorkItemCount == 0)
                return;
        }
        throw new TimeoutException("The app is still busy after a minute.");
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("The device has no timers.");

    public IDispatcher? GetForCurrentThread() => Current;
}

/// <summary>
/// A platform handler with no platform view: what MAUI needs of the window, the shell and each
/// page so that navigation and alerts run.
/// </summary>
sealed class DeviceHandler(IMauiContext context) : IViewHandler
{
    public IElement? VirtualView { get; private set; }
    public IMauiContext? MauiContext { get; private set; } = context;
    public object? PlatformView { get; } = new();
    public bool HasContainer { get; set; }
    public object? ContainerView => null;
    IView? IViewHandler.VirtualView => VirtualView as IView;

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}

/// <summary>
/// The app's services, with the device's own answers for alerts and prompts, which the window
/// looks up by these keys.
/// </summary>
sealed class DeviceServices(IServiceProvider app, Func<Page, AlertArguments, Task<bool>> alert,
    Func<Page, PromptArguments, Task<string?>> prompt) : IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => app.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => alert,
        "Microsoft.Maui.Controls.DisplayPrompt" => prompt,
        _ => (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
    };

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType} '{serviceKey}'.");
}

/// <summary>The sizes, in points, that a phone gives named font sizes; nothing is drawn with them here.</summary>
sealed class NamedSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 18,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Title => 24,
        _ => 14,
    };
}
