// Stand-in for the phone and its screen: starts the app as Android would (MainApplication, its
// start, then the window), shows the current page as text and takes taps, typing, the back key and
// the answers to alerts and prompts as lines. It is not a renderer: nothing is laid out or drawn.

using System.Globalization;
using Android.Runtime;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace Beldetro.Device;

public sealed class Phone(TextReader input, TextWriter output)
{
    readonly Looper looper = new();
    readonly List<Action<string?>> actions = [];
    Window window = null!;
    bool closed;

    /// <summary>Starts the app, then shows each screen and acts on each line until input ends.</summary>
    public void Run(Func<Task>? first = null)
    {
        var caller = SynchronizationContext.Current;
        var callerCulture = CultureInfo.CurrentCulture;
        try
        {
            // The café's phone is set to Greek, as the app's UI is.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("el-GR");
            Start();
            if (first is not null)
                Do(first);

            string? line;
            while (Show() && (line = input.ReadLine()) is not null)
                Act(line.Trim());
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(caller);
            CultureInfo.CurrentCulture = callerCulture;
        }
    }

    /// <summary>Does what Android and the MAUI platform do between process start and the first screen.</summary>
    void Start()
    {
        SynchronizationContext.SetSynchronizationContext(looper);
        Looper.Current = looper;
        DispatcherProvider.SetCurrent(looper);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new NamedSizes());
        Essentials.Install(Path.Combine(Path.GetDirectoryName(App.dbPath)!, "preferences.json"));

        var platformApp = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        platformApp.OnCreate();

        var context = new MauiContext(new DeviceServices(platformApp.Services, Alert, Prompt));
        var app = (Application)platformApp.Application;
        window = (Window)((IApplication)app).CreateWindow(new ActivationState(context));

        // The window first, then the shell, then every page as it enters the tree.
        window.Handler = new DeviceHandler(context);
        window.Page!.Handler = new DeviceHandler(context);
        app.DescendantAdded += (_, e) =>
        {
            if (e.Element is Page { Handler: null } page)
                page.Handler = new DeviceHandler(context);
        };

        // The shell's renderer makes the page of the current item.
        var shell = (Shell)window.Page;
        ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();

        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        looper.RunUntilIdle();
    }

    /// <summary>Runs work on the UI thread, as the app's own code would, and waits for all it starts.</summary>
    void Do(Func<Task> work)
    {
        looper.Post(async _ => await work(), null);
        looper.RunUntilIdle();
    }

    Page CurrentPage => ((Shell)window.Page!).CurrentPage;

    void Act(string line)
    {
        if (line == "back")
        {
            // Unhandled at the root, the back key closes the app, as on Android.
            Do(() =>
            {
                if (!((IWindow)window).BackButtonClicked())
                    closed = true;
                return Task.CompletedTask;
            });
            return;
        }
        if (line.Length == 0)
            return;

        var parts = line.Split(' ', 2);
        if (!int.TryParse(parts[0], out int number) || number < 1 || number > actions.Count)
        {
            output.WriteLine($"? {line}");
            return;
        }
        var act = actions[number - 1];
        Do(() => { act(parts.Length > 1 ? parts[1] : null); return Task.CompletedTask; });
    }

    /// <summary>Prints the current page and numbers what can be acted on; false once the window is gone.</summary>
    bool Show()
    {
        if (closed)
            return false;

        actions.Clear();
        var page = CurrentPage;
        output.WriteLine($"=== {page.Title} ===");
        foreach (var line in Render(page))
            output.WriteLine(line);
        output.WriteLine();
        return true;
    }

    int Add(Action<string?> act)
    {
        actions.Add(act);
        return actions.Count;
    }

    IEnumerable<string> Render(Element element)
    {
        if (element is VisualElement { IsVisible: false })
            return [];

        var lines = new List<string>();
        switch (element)
        {
            case Label label:
                var text = label.FormattedText is { } formatted
                    ? string.Concat(formatted.Spans.Select(s => s.Text))
                    : label.Text;
                if (!string.IsNullOrEmpty(text))
                    lines.Add(text);
                break;
            case Button button:
                lines.Add(button.IsEnabled ? $"[{Add(_ => button.SendClicked())}] {button.Text}" : $"[-] {button.Text}");
                break;
            case Entry entry:
                lines.Add($"[{Add(typed => { entry.Text = typed ?? ""; entry.SendCompleted(); })}] ✎ {entry.Placeholder}: {entry.Text}");
                break;
            case ActivityIndicator { IsRunning: true }:
                lines.Add("…");
                break;
            case CollectionView list:
                foreach (var item in list.ItemsSource ?? Array.Empty<object>())
                    lines.AddRange(RenderItem(list, item));
                break;
            case SwipeView swipe:
                lines.AddRange(Render(swipe.Content));
                foreach (var swipeItem in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }
                    .Where(items => items is not null).SelectMany(items => items).OfType<SwipeItem>())
                    lines.Add($"  [{Add(_ => ((Microsoft.Maui.ISwipeItem)swipeItem).OnInvoked())}] ⇠ {swipeItem.Text}");
                return lines;
        }

        if (element is not SwipeView and not CollectionView)
        {
            var children = ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().ToList();
            // A row of labels reads as one line.
            if (element is HorizontalStackLayout && children.All(c => c is Label))
                lines.Add(string.Concat(children.SelectMany(Render)));
            else
                foreach (var child in children)
                    lines.AddRange(Render(child).Select(l => element is Layout or Page or ScrollView ? l : "  " + l));
        }

        if (element is Frame { BackgroundColor: { } colour } && lines.Count > 0)
            lines[0] += $"  ■{colour.ToArgbHex()}";

        if (element is View view)
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.Command is not null))
            {
                if (lines.Count == 0)
                    lines.Add("");
                lines[0] = $"[{Add(_ => tap.Command.Execute(tap.CommandParameter))}] ☝ {lines[0].TrimStart()}";
            }

        return lines;
    }

    /// <summary>An item realised from the list's template, with the item as its binding context.</summary>
    IEnumerable<string> RenderItem(CollectionView list, object item)
    {
        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
        var view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
        view.BindingContext = item;
        view.Parent = list;

        var lines = Render(view).ToList();
        if (lines.Count == 0)
            lines.Add("");
        var mark = Equals(list.SelectedItem, item) ? "✓ " : "";
        lines[0] = list.SelectionMode == SelectionMode.None
            ? $"• {mark}{lines[0].TrimStart()}"
            : $"• [{Add(_ => list.SelectedItem = item)}] {mark}{lines[0].TrimStart()}";
        return lines;
    }

    Task<bool> Alert(Page page, AlertArguments alert)
    {
        output.WriteLine($"--- {alert.Title} ---");
        output.WriteLine(alert.Message);
        output.WriteLine(string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b is not null).Select(b => $"<{b}>")));
        var answer = input.ReadLine()?.Trim();
        output.WriteLine($"> {answer}");
        return Task.FromResult(alert.Accept is not null && answer == alert.Accept);
    }

    Task<string?> Prompt(Page page, PromptArguments prompt)
    {
        output.WriteLine($"--- {prompt.Title} ---");
        output.WriteLine(prompt.Message);
        output.WriteLine($"✎ {prompt.Placeholder} <{prompt.Accept}> <{prompt.Cancel}>");
        var answer = input.ReadLine()?.Trim();
        output.WriteLine($"> {answer}");
        return Task.FromResult(string.IsNullOrEmpty(answer) ? null : answer);
    }
}
