// Phone stand-in: what a Xamarin.Forms platform gives Forms (platform services, device info, ticker, system
// styles, Application.Properties store); Android-like answers, files under the host data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed class HostPlatformServices : IPlatformServices
    {
        readonly Phone phone;
        Assembly[] assemblies;

        public HostPlatformServices(Phone phone) => this.phone = phone;

        public bool IsInvokeRequired => !phone.Main.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light, while Android reports the system's light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => phone.Main.Post(action);
        public Ticker CreateTicker() => new HostTicker(phone.Main);
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// Always Color.Default, while Android maps the named platform colors to its own resource
        /// colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public IIsolatedStorageFile GetUserStoreForApplication() => new HostStorage(Path.Combine(Phone.DataDir, "isolated"));
        public void OpenUriAction(Uri uri) => phone.Say("opens in the browser: " + uri);
        public void QuitApplication() => phone.Say("the app quit itself");
        /// <summary>
        /// A fixed 100 by 20 for every view and constraint, while Android measures the native
        /// control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        /// <summary>
        /// useOldSizes and targetElementType are ignored here; Android returns older, smaller sizes
        /// for some names when useOldSizes is set.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => 14,
        };

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            var bytes = await client.GetByteArrayAsync(uri, cancellationToken);
            return new MemoryStream(bytes);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => phone.Main.Post(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Forms scans these for [assembly: Dependency] and export attributes once, so every assembly the
        /// host and the app reference is loaded first.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            if (assemblies == null)
            {
                var seen = new HashSet<string>();
                var todo = new Stack<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                while (todo.Count > 0)
                {
                    var assembly = todo.Pop();
                    if (!seen.Add(assembly.GetName().Name))
                    {
                        continue;
                    }
                    foreach (var name in assembly.GetReferencedAssemblies().Where(n => !IsFramework(n.Name) && !seen.Contains(n.Name)))
                    {
                        try
                        {
                            todo.Push(Assembly.Load(name));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                assemblies = AppDomain.CurrentDomain.GetAssemblies();
            }
            return assemblies;
        }

        static bool IsFramework(string name) => name.StartsWith("System") || name.StartsWith("Microsoft.") && !name.StartsWith("Microsoft.AppCenter") || name == "netstandard" || name == "mscorlib";
    }

    /// <summary>Animation clock: about 60 frames a second, posted to the main thread as ticks.</summary>
    sealed class HostTicker : Ticker
    {
        readonly MainThread main;
        Timer timer;

        public HostTicker(MainThread main) => this.main = main;

        protected override void EnableTimer() => timer ??= new Timer(_ => main.Post(() => SendSignals(), true), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>A phone held upright: 1080 x 2280 pixels, 3 pixels a unit.</summary>
    sealed class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Screen size, scale and portrait orientation never change here, while a device reports
        /// its own display and its rotation.
        /// </summary>
        public HostDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;
        public override Size PixelScreenSize => new Size(1080, 2280);
        public override Size ScaledScreenSize => new Size(360, 760);
        public override double ScalingFactor => 3;
    }

    /// <summary>The Device.Styles resources (TitleStyle, BodyStyle, ...) as plain label styles.</summary>
    sealed class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var key in new[] { "TitleStyle", "SubtitleStyle", "BodyStyle", "CaptionStyle", "ListItemTextStyle", "ListItemDetailTextStyle" })
            {
                // Each style is an empty Label style with no setters, while Android fills these
                // styles from the theme's text appearances.
                resources[key] = new Style(typeof(Label));
            }
            return resources;
        }
    }

    /// <summary>Application.Properties, kept as JSON in properties.json of the host data folder.</summary>
    sealed class HostDeserializer : IDeserializer
    {
        static string FilePath => Path.Combine(Phone.DataDir, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                foreach (var (key, value) in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                {
                    // Numbers read back as long or double, and arrays or objects as null, whereas
                    // the Forms serializer restores the types that were saved.
                    result[key] = value.ValueKind switch
                    {
                        JsonValueKind.String => value.GetString(),
                        JsonValueKind.Number => value.TryGetInt64(out var l) ? l : value.GetDouble(),
                        JsonValueKind.True => true,
                        JsonValueKind.False => false,
                        _ => null,
                    };
                }
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Phone.DataDir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's isolated storage (the image cache of Forms), a folder on the host.</summary>
    sealed class HostStorage : IIsolatedStorageFile
    {
        readonly string root;

        public HostStorage(string root) => this.root = root;

        string Full(string path) => Path.Combine(root, path.TrimStart('/', '\\'));
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
