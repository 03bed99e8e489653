/*
 * Stand-in for the phone that hosts the app, since Xamarin.Forms has no platform here. It is the
 * app's platform (Android) and main thread, keeps Application.Properties in a file under
 * LocalApplicationData, and shows the app as text: it reads one command a line and prints the
 * screen after each (see the README). Tests drive the app through the same class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using OrganicFollowers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Phone : SynchronizationContext, IPlatformServices
    {
        static readonly TimeSpan Idle = TimeSpan.FromMilliseconds(50);

        readonly BlockingCollection<Action> _mainThreadWork = new BlockingCollection<Action>();
        readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        int _mainThreadId;

        public App App { get; private set; }

        public bool IsClosed { get; private set; }

        public static void Main()
        {
            var phone = new Phone();
            Console.Write(phone.Screen());
            string line;
            while (!phone.IsClosed && (line = Console.ReadLine()) != null)
            {
                try
                {
                    Console.Write($"> {line}\n{phone.Do(line)}");
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine($"> {line}\nerror: {e.Message}");
                }
            }
        }

        public Phone()
        {
            Device.PlatformServices = this;
            DependencyService.Register<SystemResources>();
            DependencyService.Register<PropertyStore>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _alerts.Add(alert));
            OnMainThread(() =>
            {
                App = new App();
                App.MainPage.IsPlatformEnabled = true;
                App.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        App.MainPage.IsPlatformEnabled = true;
                };
                App.ModalPushed += (s, e) => e.Modal.IsPlatformEnabled = true;
            });
        }

        /// <summary>
        /// Runs one command, lets the app work until it is idle, and returns the screen.
        /// </summary>
        public string Do(string command)
        {
            var words = command.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            OnMainThread(() =>
            {
                switch (words[0])
                {
                    case "tab":
                        var tabs = (TabbedPage)App.MainPage;
                        tabs.CurrentPage = tabs.Children.FirstOrDefault(p => p.Title == rest) ?? throw new ArgumentException($"no tab {rest}");
                        break;
                    case "type":
                        var (entry, text) = FindEntry(rest);
                        entry.Text = text;
                        break;
                    case "enter":
                        FindEntry(rest).entry.SendCompleted();
                        break;
                    case "tap":
                        Tap(rest);
                        break;
                    case "answer":
                        var alert = _alerts.LastOrDefault() ?? throw new ArgumentException("no alert is open");
                        if (rest != alert.Accept && rest != alert.Cancel)
                            throw new ArgumentException($"the alert has no button {rest}");
                        _alerts.Remove(alert);
                        alert.SetResult(rest == alert.Accept);
                        break;
                    case "back":
                        if (App.MainPage.Navigation.ModalStack.Count > 0)
                            App.MainPage.Navigation.PopModalAsync();
                        else if (!App.MainPage.SendBackButtonPressed())
                            IsClosed = true;
                        break;
                    case "wait":
                        Pump(TimeSpan.FromSeconds(double.Parse(rest)));
                        break;
                    case "show":
                        break;
                    default:
                        throw new ArgumentException($"unknown command {words[0]}");
                }
            });
            return Screen();
        }

        // Runs the action as the app's main thread, then the work it leaves, until the app is idle.
        void OnMainThread(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            _mainThreadId = Environment.CurrentManagedThreadId;
            try
            {
                action();
                Pump(TimeSpan.Zero);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        void Pump(TimeSpan atLeast)
        {
            var end = DateTime.UtcNow + atLeast;
            while (_mainThreadWork.TryTake(out var work, end - DateTime.UtcNow > Idle ? end - DateTime.UtcNow : Idle))
                work();
        }

        Page ShownPage => App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;

        Page ShownContent => ShownPage is TabbedPage tabs ? tabs.CurrentPage : ShownPage;

        // The visible elements of the shown page in order, list rows and their contents included.
        IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            var children = element is ListView list
                ? list.TemplatedItems.SelectMany(cell => new Element[] { cell, ((ViewCell)cell).View })
                : ((IElementController)element).LogicalChildren.Where(child => !(child is Cell));
            foreach (var child in children)
                foreach (var descendant in child is ViewCell ? new[] { child } : Visible(child))
                    yield return descendant;
        }

        (Entry entry, string text) FindEntry(string placeholderAndText)
        {
            foreach (var entry in Visible(ShownContent).OfType<Entry>().OrderByDescending(e => e.Placeholder.Length))
                if (placeholderAndText == entry.Placeholder || placeholderAndText.StartsWith(entry.Placeholder + " "))
                    return (entry, placeholderAndText.Substring(Math.Min(placeholderAndText.Length, entry.Placeholder.Length + 1)));
            throw new ArgumentException($"no entry {placeholderAndText}");
        }

        // Taps the N-th (from 1) enabled visible button with that text.
        void Tap(string textAndNumber)
        {
            var words = textAndNumber.Split(' ');
            var numbered = words.Length > 1 && int.TryParse(words.Last(), out _);
            var text = numbered ? string.Join(" ", words.Take(words.Length - 1)) : textAndNumber;
            var buttons = Visible(ShownContent).OfType<Button>().Where(b => b.Text == text && b.IsEnabled).ToList();
            var index = numbered ? int.Parse(words.Last()) - 1 : 0;
            if (index < 0 || index >= buttons.Count)
                throw new ArgumentException($"no enabled button {textAndNumber}");
            ((IButtonController)buttons[index]).SendClicked();
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            if (IsClosed)
                return "(the app has closed)\n";
            if (ShownPage is TabbedPage tabs)
                screen.AppendLine("tabs: " + string.Join(" ", tabs.Children.Select(p => p == tabs.CurrentPage ? $"[{p.Title}]" : p.Title)));
            foreach (var element in Visible(ShownContent))
            {
                switch (element)
                {
                    case Label label:
                        screen.AppendLine(label.Text);
                        break;
                    case Entry entry:
                        screen.AppendLine($"[{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]");
                        break;
                    case Button button:
                        screen.AppendLine($"<{button.Text}>" + (button.IsEnabled ? "" : " (disabled)"));
                        break;
                    case ActivityIndicator busy when busy.IsRunning:
                        screen.AppendLine("(busy)");
                        break;
                    case ViewCell row:
                        screen.AppendLine("row:");
                        break;
                }
            }
            foreach (var alert in _alerts)
                screen.AppendLine($"alert: {alert.Title}: {alert.Message} " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"<{b}>")));
            return screen.ToString();
        }

        /// <summary>
        /// Unlike the base SynchronizationContext, which hands the callback to the thread pool,
        /// this only queues it; it runs when Pump next takes work on the thread that called Do or
        /// the constructor.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state) => _mainThreadWork.Add(() => callback(state));

        /// <summary>
        /// Returns this same context rather than a new base-class copy, so every copy posts into
        /// the one work queue.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _mainThreadId;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always dark, where a real platform reports the system's current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public void BeginInvokeOnMainThread(Action action) => _mainThreadWork.Add(action);

        /// <summary>
        /// Throws instead of giving the working ticker that Xamarin's platforms return for
        /// animations.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("the phone stand-in runs no animation");

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => GetHash(input);

        /// <summary>
        /// Every named size is 14, where Xamarin's platforms return a different size for each
        /// NamedSize.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        /// <summary>
        /// Every name gives Color.Default, where Xamarin on Android maps its known system color
        /// names to colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("the phone stand-in loads no image");

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// Does nothing, where Xamarin on Android opens the URI in another app.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(t => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));

        public void QuitApplication() => IsClosed = true;

        /// <summary>
        /// Every view measures as zero by zero instead of its native size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    // The app's own files, in a folder under LocalApplicationData.
    public class AppStorage : IIsolatedStorageFile
    {
        static string FullPath(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OrganicFollowers", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(FullPath(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(FullPath(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(FullPath(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(FullPath(path)));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(FullPath(path), mode, access, share));
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Keeps Application.Properties in a JSON file under LocalApplicationData.
    public class PropertyStore : IDeserializer
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OrganicFollowers.properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            // Xamarin's own store keeps each saved value's type; here a JSON number comes back as
            // an int and any other non-string value as a bool.
            if (File.Exists(FilePath))
                foreach (var (key, value) in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                    properties[key] = value.ValueKind == JsonValueKind.String ? value.GetString()
                        : value.ValueKind == JsonValueKind.Number ? value.GetInt32() : (object)value.GetBoolean();
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(properties));
            return Task.CompletedTask;
        }
    }
}
