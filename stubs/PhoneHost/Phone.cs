// Phone stand-in: the phone itself. Starts Xamarin.Forms on its own main thread, runs the app, keeps the
// visible pages appeared, holds the pending dialogs and carries out the typed commands (tap, type, back, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalneNix.AppShell.Services;
using RalneNix.Core;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed partial class Phone : IDisposable
    {
        /// <summary>A dialog waiting for an answer. Option 0 is what back gives (cancel).</summary>
        public sealed class Dialog
        {
            public string Kind;
            public string Title;
            public string Message;
            public List<string> Options = new List<string>();
            /// <summary>Also takes free text (the prompt's entry).</summary>
            public bool TakesText;
            /// <summary>Called with the option index (-1 for free text) and the text; true closes the dialog.</summary>
            public Func<int, string, bool> Answer;
        }

        public const string Help = "commands: tap N | type N text | enter N | pick N i | toggle N | answer N|text | web N url | web N submit a=b&c=d"
            + " | pinch N scale | pan N dx dy | scroll [N] | back | goto route | wait text | show | help | quit   (N: the number on the screen, or a control's text)";

        public static Phone Current { get; private set; }

        /// <summary>The host data folder: RALNENIX_DATA_DIR, default ~/.ralnenix.</summary>
        public static string DataDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("RALNENIX_DATA_DIR");
                return string.IsNullOrWhiteSpace(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ralnenix") : dir;
            }
        }

        static int Seconds(string name, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(name), out var s) && s > 0 ? s : fallback;

        public MainThread Main { get; }
        public Application App { get; private set; }
        /// <summary>Where the phone writes screens and messages (default: standard output).</summary>
        public Action<string> Output = Console.WriteLine;
        /// <summary>Where crash details go (default: standard error).</summary>
        public Action<string> ErrorOutput = Console.Error.WriteLine;
        /// <summary>Writes each command before its result (for piped command files).</summary>
        public bool Echo;
        public List<Exception> Errors { get; } = new List<Exception>();
        public List<Dialog> Dialogs { get; } = new List<Dialog>();
        public int FailedCommands { get; private set; }
        public bool Quit { get; private set; }

        readonly StringBuilder said = new StringBuilder();
        readonly ConditionalWeakTable<WebView, string> webUrls = new ConditionalWeakTable<WebView, string>();
        readonly ConditionalWeakTable<WebView, WebViewSource> webSources = new ConditionalWeakTable<WebView, WebViewSource>();
        List<Page> shown = new List<Page>();
        string lastScreen;
        bool syncing;
        VisualElement focused;

        public Phone()
        {
            Current = this;
            // A phone has a locale: amounts and dates as a US phone shows them.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            Main = new MainThread { Error = Crash, AfterWork = Sync };
        }

        /// <summary>Sets up Forms and the host services, creates the app (default: new RalneNix.App()), starts it and returns the first screen.</summary>
        public string Start(Func<Application> createApp = null)
        {
            said.Clear();
            // The app's own files folder (SpecialFolder.ApplicationData, as on Android) lies in the data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(DataDir, "files")).FullName);
            Main.Post(() =>
            {
                Device.PlatformServices = new HostPlatformServices(this);
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
                DependencyService.Register<IDeserializer, HostDeserializer>();
                DependencyService.Register<ICookieService, HostCookieService>();
                DependencyService.Register<IContactsService, HostContactsService>();
                DependencyService.Register<IMimeTypeService, HostMimeTypeService>();
                DependencyService.Register<INavigationService, RalneNix.Droid.Core.NavigationService>();
                DependencyService.Register<IBiometricAuthentication, HostBiometricAuthentication>();
                DependencyService.Register<IEmptyStackNavigationHandler, HostEmptyStackNavigationHandler>();
                // A new phone shows no popup, even when an earlier phone of this process was switched off with one open.
                foreach (var popup in Popups())
                {
                    PopPopup();
                }
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, OnActionSheet);
                MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, OnPrompt);
                App = createApp != null ? createApp() : new RalneNix.App();
                App.SendStart();
            });
            ShowScreen(true);
            return Flush();
        }

        /// <summary>Carries out one command line and returns what the phone wrote for it.</summary>
        public string Execute(string line)
        {
            said.Clear();
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return "";
            }
            if (Echo)
            {
                Write("> " + line);
            }
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "show":
                    ShowScreen(true);
                    break;
                case "help":
                    Write(Help);
                    break;
                case "quit":
                case "exit":
                    Quit = true;
                    Main.Invoke(() => App?.SendSleep());
                    Say("switched off");
                    break;
                case "wait":
                    Wait(rest);
                    break;
                default:
                    string error;
                    try
                    {
                        error = Main.Invoke(() =>
                        {
                            Render();
                            return Command(verb, rest);
                        });
                    }
                    catch (Exception e)
                    {
                        Crash(e);
                        error = null;
                    }
                    if (error != null)
                    {
                        FailedCommands++;
                        Say(error);
                    }
                    else
                    {
                        ShowScreen(false);
                    }
                    break;
            }
            return Flush();
        }

        /// <summary>The screen as it is now (rendered fresh).</summary>
        public string Screen => Main.Invoke(Render);

        /// <summary>Waits until the screen shows the text (ignoring case); false after the timeout.</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                Main.Settle(50, 250);
                var screen = Main.Invoke(Render);
                if (screen.Contains(text, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>Runs code of a test on the phone's main thread.</summary>
        public T Run<T>(Func<T> function) => Main.Invoke(function);

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            Main.Stop();
        }

        void Wait(string text)
        {
            var seconds = Seconds("PHONEHOST_WAIT_SECONDS", 30);
            if (text.Length == 0)
            {
                Main.Settle(300, seconds * 1000);
            }
            else if (!WaitFor(text, TimeSpan.FromSeconds(seconds)))
            {
                FailedCommands++;
                Say($"\"{text}\" did not show within {seconds} s");
                ShowScreen(true);
                return;
            }
            ShowScreen(false);
        }

        /// <summary>Lets the app settle (web views load what they show), then writes the screen if it changed.</summary>
        void ShowScreen(bool always)
        {
            string screen = null;
            for (var round = 0; round < 4; round++)
            {
                Main.Settle(300, Seconds("PHONEHOST_SETTLE_SECONDS", 10) * 1000);
                var loads = 0;
                screen = Main.Invoke(() =>
                {
                    var text = Render();
                    loads = pendingLoads.Count;
                    foreach (var load in pendingLoads)
                    {
                        Main.Post(load);
                    }
                    pendingLoads.Clear();
                    return text;
                });
                if (loads == 0)
                {
                    break;
                }
            }
            if (always || screen != lastScreen)
            {
                Write(screen);
            }
            lastScreen = screen;
        }

        public void Say(string message) => Write("phone: " + message);

        public void Log(string message) => Say(message);

        void Write(string text)
        {
            said.AppendLine(text);
            Output?.Invoke(text);
        }

        string Flush()
        {
            var text = said.ToString();
            said.Clear();
            return text;
        }

        void Crash(Exception e)
        {
            while (e is AggregateException a && a.InnerExceptions.Count == 1 || e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Errors.Add(e);
            Say($"crash: {e.GetType().Name}: {e.Message}");
            ErrorOutput?.Invoke(e.ToString());
        }

        /// <summary>Runs an app task and reports it if it fails.</summary>
        void Fire(Task task) => task?.ContinueWith(t => Crash(t.Exception), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);

        // ---- pages on screen -------------------------------------------------------------------------

        Page TopPage()
        {
            var main = App?.MainPage;
            var modals = main?.Navigation.ModalStack;
            return modals?.Count > 0 ? modals[modals.Count - 1] : main;
        }

        /// <summary>The pages on screen, outermost first: the top page, the pages it shows, then open popups.</summary>
        List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            Chain(TopPage(), pages, true);
            pages.AddRange(Popups());
            return pages;
        }

        void Chain(Page page, List<Page> pages, bool withFlyout)
        {
            if (page == null)
            {
                return;
            }
            pages.Add(page);
            switch (page)
            {
                case Shell shell:
                    Chain(ShellPage(shell), pages, withFlyout);
                    break;
                case FlyoutPage flyout:
                    if (withFlyout)
                    {
                        Chain(flyout.Flyout, pages, withFlyout);
                    }
                    Chain(flyout.Detail, pages, withFlyout);
                    break;
                case IPageContainer<Page> container:
                    Chain(container.CurrentPage, pages, withFlyout);
                    break;
            }
        }

        static Page ShellPage(Shell shell)
        {
            var section = shell.CurrentItem?.CurrentItem;
            if (section == null)
            {
                return null;
            }
            var stack = section.Stack;
            if (stack.Count > 1 && stack[stack.Count - 1] != null)
            {
                return stack[stack.Count - 1];
            }
            return section.CurrentItem == null ? null : ((IShellContentController)section.CurrentItem).GetOrCreateContent();
        }

        /// <summary>Keeps the pages on screen platform-enabled and appeared, the others disappeared (run after every main-thread job).</summary>
        void Sync()
        {
            if (App == null || syncing)
            {
                return;
            }
            syncing = true;
            try
            {
                for (var round = 0; round < 5; round++)
                {
                    var now = VisiblePages();
                    foreach (var page in now)
                    {
                        page.IsPlatformEnabled = true;
                        AttachWebViews(page);
                    }
                    var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
                    var come = now.Where(p => !shown.Contains(p)).ToList();
                    shown = now;
                    if (gone.Count == 0 && come.Count == 0)
                    {
                        break;
                    }
                    foreach (var page in gone)
                    {
                        Guard(page.SendDisappearing);
                    }
                    foreach (var page in come)
                    {
                        Guard(page.SendAppearing);
                    }
                }
            }
            finally
            {
                syncing = false;
            }
        }

        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Crash(e);
            }
        }

        // ---- Rg.Plugins.Popup (found by name, so the phone runs without it) ----------------------------

        Type popupType;
        int popupScan;

        object PopupNavigation()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (popupType == null && assemblies.Length != popupScan)
            {
                popupScan = assemblies.Length;
                popupType = assemblies.Select(a => a.GetType("Rg.Plugins.Popup.Services.PopupNavigation", false)).FirstOrDefault(t => t != null);
            }
            return popupType?.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
        }

        static PropertyInfo Property(object target, string name) => target.GetType().GetProperty(name)
            ?? target.GetType().GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);

        static MethodInfo Method(object target, string name) => target.GetType().GetMethods().FirstOrDefault(m => m.Name == name)
            ?? target.GetType().GetInterfaces().SelectMany(i => i.GetMethods()).FirstOrDefault(m => m.Name == name);

        List<Page> Popups()
        {
            try
            {
                var navigation = PopupNavigation();
                return navigation == null ? new List<Page>() : ((Property(navigation, "PopupStack")?.GetValue(navigation) as IEnumerable)?.OfType<Page>().ToList() ?? new List<Page>());
            }
            catch (Exception)
            {
                return new List<Page>();
            }
        }

        void PopPopup()
        {
            var navigation = PopupNavigation();
            var pop = Method(navigation, "PopAsync");
            Fire(pop.Invoke(navigation, pop.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : (object)true).ToArray()) as Task);
        }

        // ---- dialogs ----------------------------------------------------------------------------------

        public void ShowDialog(Dialog dialog) => Main.Invoke(() => Dialogs.Add(dialog));

        void OnAlert(Page page, AlertArguments args)
        {
            var dialog = new Dialog { Kind = "alert", Title = args.Title, Message = args.Message, Options = { args.Cancel ?? "" } };
            if (args.Accept != null)
            {
                dialog.Options.Add(args.Accept);
            }
            dialog.Answer = (index, text) =>
            {
                args.SetResult(index == 1);
                return true;
            };
            Dialogs.Add(dialog);
        }

        void OnActionSheet(Page page, ActionSheetArguments args)
        {
            var dialog = new Dialog { Kind = "action sheet", Title = args.Title, Options = { args.Cancel ?? "(dismiss)" } };
            if (args.Destruction != null)
            {
                dialog.Options.Add(args.Destruction);
            }
            dialog.Options.AddRange(args.Buttons ?? Enumerable.Empty<string>());
            dialog.Answer = (index, text) =>
            {
                args.SetResult(index == 0 ? args.Cancel : dialog.Options[index]);
                return true;
            };
            Dialogs.Add(dialog);
        }

        void OnPrompt(Page page, PromptArguments args)
        {
            var hint = string.IsNullOrEmpty(args.Placeholder) ? "" : $" (entry: {args.Placeholder})";
            var dialog = new Dialog { Kind = "prompt", Title = args.Title, Message = args.Message + hint, Options = { args.Cancel, args.Accept }, TakesText = true };
            dialog.Answer = (index, text) =>
            {
                text = index == 0 ? null : index == 1 ? args.InitialValue ?? "" : text;
                args.SetResult(text != null && args.MaxLength > 0 && text.Length > args.MaxLength ? text.Substring(0, args.MaxLength) : text);
                return true;
            };
            Dialogs.Add(dialog);
        }

        string AnswerDialog(string answer)
        {
            if (Dialogs.Count == 0)
            {
                return "no dialog is open";
            }
            var dialog = Dialogs[Dialogs.Count - 1];
            var index = int.TryParse(answer, out var i) && i >= 0 && i < dialog.Options.Count ? i
                : dialog.Options.FindIndex(o => string.Equals(o, answer, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && !dialog.TakesText)
            {
                return $"the dialog has no answer \"{answer}\"";
            }
            if (dialog.Answer(index, answer))
            {
                Dialogs.Remove(dialog);
            }
            return null;
        }

        // ---- commands ---------------------------------------------------------------------------------

        string Command(string verb, string rest)
        {
            var space = rest.IndexOf(' ');
            var first = space < 0 ? rest : rest.Substring(0, space);
            var more = space < 0 ? "" : rest.Substring(space + 1);
            switch (verb)
            {
                case "answer":
                    return AnswerDialog(rest);
                case "back":
                    return Back();
                case "goto":
                    if (Shell.Current == null)
                    {
                        return "the app shows no Shell";
                    }
                    var going = Shell.Current.GoToAsync(rest);
                    if (going.IsFaulted)
                    {
                        return "goto: " + going.Exception.InnerException?.Message;
                    }
                    Fire(going);
                    return null;
                case "tap":
                    return Act(rest, Tap);
                case "toggle":
                    return Act(rest, Toggle);
                case "enter":
                    return Act(rest, Enter);
                case "type":
                    return Act(first, t => Type(t, more));
                case "pick":
                    return Act(first, t => Pick(t, more));
                case "pinch":
                    return Act(first, t => Pinch(t, more));
                case "pan":
                    return Act(first, t => Pan(t, more));
                case "scroll":
                    return Scroll(rest);
                case "web":
                    return Act(first, t => t.Element is WebView web ? (browsers.TryGetValue(web, out var browser) ? WebCommand(browser, more) : Load(web, more)) : "not a web view");
                default:
                    return $"unknown command \"{verb}\"; {Help}";
            }
        }

        /// <summary>Scrolls a list (the one of row N, else the first on the screen) to its end: with a remaining-items
        /// threshold set, the list asks for more as the platform's list does when its last rows come into view.</summary>
        string Scroll(string name)
        {
            var row = name.Length == 0 ? targets.FirstOrDefault(t => t.Kind == "itemrow") : Find(name);
            if (!(row?.Owner is ItemsView list))
            {
                return name.Length == 0 ? "no list on the screen" : $"\"{name}\" is not a row of a list";
            }
            if (list.RemainingItemsThreshold >= 0)
            {
                list.SendRemainingItemsThresholdReached();
            }
            return null;
        }

        string Act(string name, Func<Target, string> action)
        {
            var target = Find(name);
            if (target == null)
            {
                return $"nothing on the screen is \"{name}\"";
            }
            if (target.Element is VisualElement v && !v.IsEnabled || target.Element is Cell c && !c.IsEnabled)
            {
                return $"[{targets.IndexOf(target) + 1}] is disabled";
            }
            return action(target);
        }

        Target Find(string name)
        {
            if (int.TryParse(name, out var n))
            {
                return n >= 1 && n <= targets.Count ? targets[n - 1] : null;
            }
            return targets.FirstOrDefault(t => string.Equals(t.Text?.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? targets.FirstOrDefault(t => t.Text?.Contains(name.Trim(), StringComparison.OrdinalIgnoreCase) == true);
        }

        string Tap(Target t)
        {
            switch (t.Kind)
            {
                case "menu":
                    if (t.Element is Shell shell)
                    {
                        shell.FlyoutIsPresented = !shell.FlyoutIsPresented;
                    }
                    else if (t.Element is FlyoutPage flyout)
                    {
                        flyout.IsPresented = !flyout.IsPresented;
                    }
                    return null;
                case "flyout":
                    Shell.Current.FlyoutIsPresented = false;
                    if (t.Element is MenuItem menuItem)
                    {
                        ((IMenuItemController)menuItem).Activate();
                        return null;
                    }
                    Fire(((IShellController)Shell.Current).OnFlyoutItemSelectedAsync(t.Element));
                    return null;
                case "tab":
                    ((IShellItemController)t.Element.Parent).ProposeSection((ShellSection)t.Element, true);
                    return null;
                case "toptab":
                    ((ShellSection)t.Element.Parent).CurrentItem = (ShellContent)t.Element;
                    return null;
                case "pagetab":
                    ((TabbedPage)t.Owner).CurrentPage = (Page)t.Element;
                    return null;
                case "span":
                    foreach (var tap in Taps(t.Item as Span))
                    {
                        tap.SendTapped((View)t.Owner);
                    }
                    return null;
                case "listrow":
                    var list = (ListView)t.Owner;
                    if (list.IsGroupingEnabled)
                    {
                        ((IListViewController)list).NotifyRowTapped(t.Group, t.Index, (Cell)t.Element);
                    }
                    else
                    {
                        ((IListViewController)list).NotifyRowTapped(t.Index, (Cell)t.Element);
                    }
                    return null;
                case "tablerow":
                    ((ITableViewController)t.Owner).Model.RowSelected(t.Group, t.Index);
                    return null;
                case "itemrow":
                    TapView(t.Element as View);
                    if (t.Owner is SelectableItemsView selectable)
                    {
                        if (selectable.SelectionMode == SelectionMode.Single)
                        {
                            selectable.SelectedItem = t.Item;
                        }
                        else if (selectable.SelectionMode == SelectionMode.Multiple && !selectable.SelectedItems.Remove(t.Item))
                        {
                            selectable.SelectedItems.Add(t.Item);
                        }
                    }
                    return null;
            }
            switch (t.Element)
            {
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return null;
                case ImageButton imageButton:
                    imageButton.SendPressed();
                    imageButton.SendReleased();
                    imageButton.SendClicked();
                    return null;
                case MenuItem item:
                    ((IMenuItemController)item).Activate();
                    return null;
                case Switch _:
                case CheckBox _:
                case SwitchCell _:
                    return Toggle(t);
                case RadioButton radio:
                    radio.IsChecked = true;
                    return null;
                case InputView input:
                    Focus(input);
                    return null;
                case View view when Taps(view).Any():
                    TapView(view);
                    return null;
            }
            return "nothing happens";
        }

        static IEnumerable<TapGestureRecognizer> Taps(object element)
        {
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>() ?? (element as GestureElement)?.GestureRecognizers.OfType<TapGestureRecognizer>();
            var list = taps?.ToList() ?? new List<TapGestureRecognizer>();
            return list.Any(g => g.NumberOfTapsRequired <= 1) ? list.Where(g => g.NumberOfTapsRequired <= 1) : list;
        }

        void TapView(View view)
        {
            foreach (var tap in Taps(view))
            {
                tap.SendTapped(view);
            }
        }

        void Focus(VisualElement element)
        {
            if (focused == element)
            {
                return;
            }
            focused?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focused = element;
            element?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        string Toggle(Target t)
        {
            switch (t.Element)
            {
                case Switch s:
                    s.IsToggled = !s.IsToggled;
                    return null;
                case CheckBox c:
                    c.IsChecked = !c.IsChecked;
                    return null;
                case SwitchCell cell:
                    cell.On = !cell.On;
                    return null;
                case RadioButton radio:
                    radio.IsChecked = !radio.IsChecked;
                    return null;
            }
            return "not a switch or check box";
        }

        string Type(Target t, string text)
        {
            try
            {
                switch (t.Element)
                {
                    case InputView input:
                        Focus(input);
                        // Typed text reaches the field as one change of Text, so TextChanged fires
                        // once with the whole string. On Android the keyboard changes the field
                        // once per character, and TextChanged fires for each one. Text longer than
                        // MaxLength is cut to that length, as Android's length filter does.
                        input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                        return null;
                    case EntryCell cell:
                        cell.Text = text;
                        return null;
                    case DatePicker date:
                        date.Date = DateTime.Parse(text, CultureInfo.InvariantCulture);
                        return null;
                    case TimePicker time:
                        time.Time = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                        return null;
                    case Slider slider:
                        slider.Value = double.Parse(text, CultureInfo.InvariantCulture);
                        return null;
                    case Stepper stepper:
                        stepper.Value = double.Parse(text, CultureInfo.InvariantCulture);
                        return null;
                    case Picker picker:
                        return Pick(t, text);
                }
            }
            catch (FormatException e)
            {
                return e.Message;
            }
            return "nothing to type into";
        }

        string Enter(Target t)
        {
            switch (t.Element)
            {
                case Entry entry:
                    ((IEntryController)entry).SendCompleted();
                    return null;
                case Editor editor:
                    ((IEditorController)editor).SendCompleted();
                    return null;
                case SearchBar search:
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    return null;
                case EntryCell cell:
                    cell.SendCompleted();
                    return null;
            }
            return "not a text field";
        }

        string Pick(Target t, string choice)
        {
            if (!(t.Element is Picker picker))
            {
                return "not a picker";
            }
            var index = int.TryParse(choice, out var i) ? i : picker.Items.IndexOf(picker.Items.FirstOrDefault(item => string.Equals(item, choice.Trim(), StringComparison.OrdinalIgnoreCase)));
            if (index < 0 || index >= picker.Items.Count)
            {
                return $"the picker has no item \"{choice}\"";
            }
            Focus(picker);
            picker.SelectedIndex = index;
            Focus(null);
            return null;
        }

        /// <summary>A two-finger pinch, as the renderers report it: started at the middle, one update with the scale, ended.</summary>
        string Pinch(Target t, string scale)
        {
            var pinches = (t.Element as View)?.GestureRecognizers.OfType<IPinchGestureController>().ToList() ?? new List<IPinchGestureController>();
            if (pinches.Count == 0 || !double.TryParse(scale, NumberStyles.Float, CultureInfo.InvariantCulture, out var factor) || factor <= 0)
            {
                return pinches.Count == 0 ? "nothing to pinch" : "pinch N scale (a number above 0)";
            }
            // Every pinch here starts at the middle of the view and sends a single update with the
            // whole scale. On Android the origin follows the point between the fingers, and the
            // scale arrives in many small steps.
            var middle = new Point(0.5, 0.5);
            foreach (var pinch in pinches)
            {
                pinch.SendPinchStarted(t.Element, middle);
                pinch.SendPinch(t.Element, factor, middle);
                pinch.SendPinchEnded(t.Element);
            }
            return null;
        }

        /// <summary>A one-finger drag by dx, dy: started, one update with the total distance, completed.</summary>
        string Pan(Target t, string distance)
        {
            var pans = (t.Element as View)?.GestureRecognizers.OfType<IPanGestureController>().ToList() ?? new List<IPanGestureController>();
            var parts = distance.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (pans.Count == 0 || parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var dx)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var dy))
            {
                return pans.Count == 0 ? "nothing to pan" : "pan N dx dy";
            }
            foreach (var pan in pans)
            {
                pan.SendPanStarted(t.Element, 1);
                pan.SendPan(t.Element, dx, dy, 1);
                pan.SendPanCompleted(t.Element, 1);
            }
            return null;
        }

        string Back()
        {
            var main = App?.MainPage;
            if (Dialogs.Count > 0)
            {
                return AnswerDialog("0");
            }
            var popups = Popups();
            if (popups.Count > 0)
            {
                // As Rg.Plugins.Popup does: back closes the top popup unless the popup's own override keeps it.
                var popup = popups[popups.Count - 1];
                var own = popup.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic)?.DeclaringType != typeof(Page);
                if (!own || !popup.SendBackButtonPressed())
                {
                    PopPopup();
                }
                return null;
            }
            if (main is Shell shell && shell.FlyoutIsPresented)
            {
                shell.FlyoutIsPresented = false;
                return null;
            }
            var chain = new List<Page>();
            Chain(TopPage(), chain, false);
            var flyout = chain.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (flyout != null)
            {
                flyout.IsPresented = false;
                return null;
            }
            var modals = main?.Navigation.ModalStack;
            if (modals?.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                {
                    Fire(main.Navigation.PopModalAsync());
                }
                return null;
            }
            if (main != null && !main.SendBackButtonPressed())
            {
                Say("back at the first page: the app closes to the home screen");
                // The app gets only OnSleep here. Its pages stay in place, and later commands
                // still reach them. On Android the back press with nothing left to pop closes the
                // activity.
                App.SendSleep();
            }
            return null;
        }

        // ---- web views (what the Android renderers report: Navigating, then Navigated) -----------------

        readonly List<Action> pendingLoads = new List<Action>();

        string Load(WebView web, string url)
        {
            var source = new UrlWebViewSource { Url = url };
            var controller = (IWebViewController)web;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            controller.SendNavigating(navigating);
            if (navigating.Cancel)
            {
                Say("web view: the app stopped the load of " + url);
                return null;
            }
            webUrls.AddOrUpdate(web, url);
            // No page is fetched, and Navigated always reports Success, even for an address that
            // cannot be reached. On Android the web view renderer reports Failure or Timeout when
            // the page does not load.
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
            return null;
        }

        /// <summary>A web view on screen whose Source changed loads it, as on the phone.</summary>
        string WebUrl(WebView web)
        {
            if (browsers.TryGetValue(web, out var browser))
            {
                return browser.Url ?? "(loading)";
            }
            var source = web.Source;
            if (source != null && (!webSources.TryGetValue(web, out var loaded) || loaded != source))
            {
                webSources.AddOrUpdate(web, source);
                if (source is UrlWebViewSource url && !string.IsNullOrEmpty(url.Url))
                {
                    pendingLoads.Add(() => Load(web, url.Url));
                }
            }
            return webUrls.TryGetValue(web, out var shown) ? shown : source is HtmlWebViewSource ? "(html page)" : (source as UrlWebViewSource)?.Url ?? "(blank)";
        }
    }
}
