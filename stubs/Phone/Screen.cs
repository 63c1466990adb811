// Stand-in for the phone's screen under MAUI's Android layer: page handlers, alerts, the page as text, touch commands.
// Each MAUI window, page and view gets a handler without a platform view; MAUI's alerts, action sheets and prompts
// become open requests; the user's taps, typing, picks and toggles are carried out on the page's elements.
using System.Reflection;
using System.Text;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Internals;

namespace Phone;

/// <summary>A command the screen can't carry out (no such target, not enabled...); the phone prints it and goes on.</summary>
sealed class Refused(string message) : Exception(message);

sealed class Screen
{
    private readonly IMauiContext context;

    public Screen(IServiceProvider appServices) => context = new MauiContext(new Provider(appServices));

    /// <summary>Builds the window of a MAUI activity, as MauiAppCompatActivity.OnCreate does.</summary>
    public Window CreateWindow(IApplication app)
    {
        var window = (Window)app.CreateWindow(new ActivationState(context));
        window.Handler = new Handler(context);
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        return window;
    }

    /// <summary>Gives a handler to each element shown that has none; returns how many got one.</summary>
    public int Attach(Element element)
    {
        int count = 0;
        if (element is VisualElement { Handler: null } visual)
        {
            visual.Handler = new Handler(context);
            count++;
        }
        foreach (var child in Children(element))
            count += Attach(child);
        return count;
    }

    private static IEnumerable<Element> Children(Element element) => element switch
    {
        FlyoutPage flyout => [flyout.Flyout, flyout.Detail],
        NavigationPage navigation => navigation.Navigation.NavigationStack,
        ListView => [],
        _ => ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>(),
    };

    /// <summary>One thing on the screen: its line, the text a target may name, and what it is.</summary>
    private sealed record Item(string Line, string Text, Element Element, ListView List = null, int Group = 0, int Index = -1, Cell Cell = null);

    /// <summary>The page the user sees (top of the modal stack, the current page of navigation and tabs).</summary>
    private static Page Shown(Window window, out FlyoutPage menu)
    {
        menu = null;
        Page page = window.Navigation.ModalStack.LastOrDefault() ?? window.Page;
        while (true)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    menu = flyout;
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                    if (flyout.IsPresented)
                        return page;
                    break;
                case NavigationPage navigation:
                    page = navigation.CurrentPage;
                    break;
                case TabbedPage tabs:
                    page = tabs.CurrentPage;
                    break;
                default:
                    return page;
            }
        }
    }

    private static List<Item> Items(Window window)
    {
        var items = new List<Item>();
        var page = Shown(window, out var menu);
        if (page == null)
            return items;
        items.Add(new Item($"== {page.GetType().Name}: {page.Title} ==", null, page));
        if (menu?.IsPresented == true)
            items.Add(new Item("(menu open)", null, menu));
        if (page.Parent is TabbedPage tabs)
            items.Add(new Item("tabs: " + string.Join(" ", tabs.Children.Select(t => t == tabs.CurrentPage ? $"<{t.Title}>" : $"[{t.Title}]")), null, tabs));
        foreach (var tool in page.ToolbarItems)
            items.Add(new Item($"toolbar [{tool.Text ?? tool.AutomationId ?? (tool.IconImageSource as FileImageSource)?.File}]", tool.Text, tool));
        Walk(page, items);
        return items;
    }

    private static void Walk(Element element, List<Item> items)
    {
        if (element is VisualElement { IsVisible: false })
            return;
        bool tap = Tappable(element);
        switch (element)
        {
            case Label label:
                if (!string.IsNullOrEmpty(Text(label)))
                    Add(items, element, Wrap(Text(label), tap));
                else if (tap)
                    Add(items, element, $"[{label.AutomationId}]");
                return;
            case Button button:
                Add(items, element, $"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)"), button.Text);
                return;
            case ImageButton image:
                Add(items, element, $"[{image.AutomationId ?? (image.Source as FileImageSource)?.File}]");
                return;
            case Image image when tap:
                Add(items, element, $"[{image.AutomationId ?? (image.Source as FileImageSource)?.File}]");
                return;
            case InputView input:
                Add(items, element, $"{(input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder}: [{input.Text}]", input.Text);
                return;
            case Switch toggle:
                Add(items, element, "switch " + (toggle.IsToggled ? "(on)" : "(off)"), "");
                return;
            case CheckBox check:
                Add(items, element, "checkbox " + (check.IsChecked ? "[x]" : "[ ]"), "");
                return;
            case Picker picker:
                Add(items, element, $"{picker.Title}: <{picker.SelectedItem}>", picker.SelectedItem?.ToString());
                return;
            case ActivityIndicator busy:
                if (busy.IsRunning)
                    Add(items, element, "(busy)");
                return;
            case ProgressBar progress:
                Add(items, element, $"progress {progress.Progress:P0}", "");
                return;
            case WebView web:
                Add(items, element, $"(web page {(web.Source as UrlWebViewSource)?.Url})", "");
                return;
            case ListView list:
                Rows(list, items);
                return;
        }
        if (tap)
        {
            Add(items, element, Wrap(string.Join(" ", Texts(element)), tap));
            return;
        }
        foreach (var child in Children(element))
            Walk(child, items);
    }

    private static void Add(List<Item> items, Element element, string line, string text = null) =>
        items.Add(new Item(line, text ?? line.Trim('[', ']'), element));

    private static string Wrap(string text, bool tap) => tap ? $"[{text}]" : text;

    /// <summary>A label's text without icon-font glyphs (private-use characters), which no one reads as text.</summary>
    private static string Text(Label label) =>
        new string((label.FormattedText?.ToString() ?? label.Text ?? "").Where(c => c < '\uE000' || c > '\uF8FF').ToArray()).Trim();

    private static bool Tappable(Element element) => element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    /// <summary>The visible texts inside an element, in order.</summary>
    private static IEnumerable<string> Texts(Element element)
    {
        var items = new List<Item>();
        foreach (var child in Children(element))
            Walk(child, items);
        return items.Select(i => i.Text).Where(t => !string.IsNullOrEmpty(t));
    }

    private static void Rows(ListView list, List<Item> items)
    {
        if (list.Header is View header)
            Walk(header, items);
        ITemplatedItemsList<Cell> templated = list.TemplatedItems;
        int groups = list.IsGroupingEnabled ? templated.Count : 1;
        for (int g = 0; g < groups; g++)
        {
            var group = list.IsGroupingEnabled ? templated.GetGroup(g) : templated;
            if (list.IsGroupingEnabled)
                items.Add(new Item($"-- {CellText(group.HeaderContent) ?? group.BindingContext} --", null, list));
            for (int i = 0; i < group.Count; i++)
            {
                var cell = group[i];
                if (cell is ViewCell { View.IsVisible: false })
                    continue;
                string text = CellText(cell);
                items.Add(new Item($"- {text}", text, (cell as ViewCell)?.View ?? (Element)cell, list, g, i, cell));
            }
        }
        if (list.Footer is View footer)
            Walk(footer, items);
    }

    private static string CellText(Cell cell) => cell switch
    {
        TextCell text => string.Join(" ", new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrEmpty(t))),
        SwitchCell toggle => $"{toggle.Text} {(toggle.On ? "(on)" : "(off)")}",
        EntryCell entry => $"{entry.Label}: [{entry.Text}]",
        ViewCell view when view.View != null => string.Join(" | ", view.View is ListView ? [] : Texts(view.View).Prepend(view.View is Label l ? Text(l) : null).Where(t => t != null)),
        _ => null,
    };

    /// <summary>What the user sees in the window: the page, then what is open over it.</summary>
    public string Render(Window window)
    {
        var text = new StringBuilder();
        foreach (var item in Items(window))
            text.AppendLine(item.Line + (item.Element is VisualElement { AutomationId: { } id } && item.Text != null && id != item.Text ? "  #" + id : ""));
        return text.ToString();
    }

    /// <summary>Finds a target on the shown page: an AutomationId, an x:Name, or the visible text (whole, then part).</summary>
    private static Item Find(Window window, string target)
    {
        var items = Items(window).Where(i => i.Text != null).ToList();
        var page = Shown(window, out _);
        object named = null;
        try { named = page?.FindByName(target); }
        catch (InvalidOperationException) { }
        bool Is(string a) => string.Equals(a, target, StringComparison.OrdinalIgnoreCase);
        bool Named(Element e) => e != null && (Is(e.AutomationId) || Is(e.StyleId) || e == named);
        return items.FirstOrDefault(i => Named(i.Element) || Named(i.List))
            ?? items.FirstOrDefault(i => Is(i.Text))
            ?? items.FirstOrDefault(i => i.Text.Contains(target, StringComparison.OrdinalIgnoreCase))
            ?? throw new Refused("no such target: " + target);
    }

    public void Tap(Window window, string target)
    {
        var item = Find(window, target);
        switch (item.Element)
        {
            case ToolbarItem tool:
                ((IMenuItemController)tool).Activate();
                return;
            // Only Clicked is raised here; a touch on an Android button also raises Pressed and
            // Released first, so handlers of those two events never run.
            case Button button:
                if (!button.IsEnabled)
                    throw new Refused(target + " is disabled");
                ((IButton)button).Clicked();
                return;
            case ImageButton image:
                ((IImageButton)image).Clicked();
                return;
        }
        if (item.List != null)
        {
            item.List.NotifyRowTapped(item.Group, item.Index, item.Cell);
            return;
        }
        for (Element element = item.Element; element != null; element = element.Parent)
        {
            if (element is View view && Tappable(view))
            {
                foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gesture, [view, null]);
                return;
            }
        }
        throw new Refused(target + " does not react to a tap");
    }

    public void Type(Window window, string target, string text)
    {
        if (Find(window, target).Element is not InputView input)
            throw new Refused(target + " is not an entry");
        // A real keyboard changes Text one character at a time and raises an Entry's Completed
        // only when the action key is pressed; here the whole text arrives in one change, and an
        // Entry's Completed always follows it.
        input.Text = text;
        (input as IEntry)?.Completed();
    }

    public void Pick(Window window, string target, string row)
    {
        var item = Find(window, target);
        if (item.Element is Picker picker)
        {
            picker.SelectedIndex = Index(picker.Items.ToList(), row);
            return;
        }
        var rows = Items(window).Where(i => i.List != null && i.List == item.List).ToList();
        if (rows.Count == 0)
            throw new Refused(target + " is not a picker or a list");
        var chosen = rows[Index(rows.Select(r => r.Text).ToList(), row)];
        chosen.List.NotifyRowTapped(chosen.Group, chosen.Index, chosen.Cell);
    }

    /// <summary>A row by its text or its number (1 is the first); a row whose text is the number comes first.</summary>
    private static int Index(List<string> texts, string row)
    {
        int index = texts.FindIndex(t => string.Equals(t, row, StringComparison.OrdinalIgnoreCase));
        if (index < 0 && int.TryParse(row, out int number))
            index = number - 1;
        if (index < 0)
            index = texts.FindIndex(t => t?.Contains(row, StringComparison.OrdinalIgnoreCase) == true);
        return index >= 0 && index < texts.Count ? index : throw new Refused("no such row: " + row);
    }

    /// <summary>Flips a switch or check box, or the one a list row holds.</summary>
    public void Toggle(Window window, string target)
    {
        var element = Find(window, target).Element;
        switch (((IVisualTreeElement)element).GetVisualTreeDescendants().FirstOrDefault(e => e is Switch or CheckBox) ?? element)
        {
            case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
            case CheckBox check: check.IsChecked = !check.IsChecked; break;
            default: throw new Refused(target + " is not a switch or check box");
        }
    }

    public void Menu(Window window)
    {
        Shown(window, out var menu);
        (menu ?? throw new Refused("no menu on this page")).IsPresented = true;
    }

    /// <summary>The hardware back button: closes the menu, else goes to the page; false when nothing took it.</summary>
    public bool Back(Window window)
    {
        Shown(window, out var menu);
        if (menu?.IsPresented == true)
        {
            menu.IsPresented = false;
            return true;
        }
        return ((IWindow)window).BackButtonClicked();
    }

    /// <summary>A handler without a platform view: it lets pages show alerts and navigation finish.</summary>
    private sealed class Handler(IMauiContext context) : IViewHandler
    {
        private IElement view;

        public bool HasContainer { get; set; }
        public object ContainerView => null;
        public IView VirtualView => view as IView;
        IElement IElementHandler.VirtualView => view;
        /// <summary>
        /// Android's MAUI handlers create a native view for each element, map property changes onto
        /// it and measure and place it. This handler has no native view, measures every view as
        /// zero size, ignores property changes, layout and the context it is handed, and keeps only
        /// the element it was given.
        /// </summary>
        public object PlatformView => null;
        public IMauiContext MauiContext => context;
        public void SetMauiContext(IMauiContext mauiContext) { }
        public void SetVirtualView(IElement element)
        {
            view = element;
            // The phone loads no web pages: a web view tells of a navigation that failed.
            if (element is WebView { Source: UrlWebViewSource { Url: { } url } source } web)
                web.Dispatcher.Dispatch(() =>
                {
                    ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url));
                    ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Failure));
                });
        }
        public void UpdateValue(string property) { }
        public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
        public void PlatformArrange(Rect frame) { }

        public void Invoke(string command, object args)
        {
            // Android's navigation handler changes the native screen before it reports the
            // navigation finished. Here only RequestNavigation is acted on: the requested stack is
            // reported finished at once, with no transition, and every other command is ignored.
            if (command == nameof(IStackNavigation.RequestNavigation))
                ((IStackNavigation)view).NavigationFinished(((NavigationRequest)args).NavigationStack);
        }

        public void DisconnectHandler()
        {
            if (view?.Handler == this)
                view.Handler = null;
            view = null;
        }
    }

    /// <summary>The app's services, plus MAUI's alert, action sheet and prompt, shown as open requests.</summary>
    private sealed class Provider(IServiceProvider app) : IKeyedServiceProvider
    {
        public object GetService(Type serviceType) => app.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>((page, a) =>
                Ask("alert", a.Title, a.Message, null, new[] { a.Accept, a.Cancel }, (button, text) => button == a.Accept)),
            "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>((page, a) =>
                Ask("action sheet", a.Title, null, null, a.Buttons.Append(a.Destruction).Append(a.Cancel).ToArray(), (button, text) => button)),
            "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string>>((page, a) =>
                Ask("prompt", a.Title, a.Message, $"[{a.InitialValue ?? a.Placeholder}]", new[] { a.Accept, a.Cancel }, (button, text) => button == a.Accept ? text ?? a.InitialValue : null)),
            _ => (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service for " + serviceType);

        /// <summary>
        /// MAUI on Android shows a native dialog for an alert, action sheet or prompt. Here each
        /// one becomes an open request on PhoneHost instead. Its task completes only when the
        /// request is answered with one of its non-empty buttons, matched without regard to case.
        /// Any other answer returns false and leaves the request open.
        /// </summary>
        private static Task<T> Ask<T>(string kind, string title, string message, string line, string[] buttons, Func<string, string, T> result)
        {
            var done = new TaskCompletionSource<T>();
            var request = new OpenRequest { Kind = kind, Title = title, Message = message };
            if (line != null)
                request.Lines.Add(line);
            request.Buttons.AddRange(buttons.Where(b => !string.IsNullOrEmpty(b)));
            request.Answer = (button, text) =>
            {
                button = request.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
                if (button == null)
                    return false;
                PhoneHost.RemoveOpen(request);
                done.SetResult(result(button, text));
                return true;
            };
            PhoneHost.AddOpen(request);
            return done.Task;
        }
    }
}
