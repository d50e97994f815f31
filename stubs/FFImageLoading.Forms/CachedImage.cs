// Stand-in for the FFImageLoading.Forms package: CachedImage, an Image that loads its source
// itself (web addresses over HTTP with retries, files, streams), remembers which web images it has
// loaded for CacheDuration (default: the rest of the run), and reports a successful load through
// Success and SuccessCommand. A failed load is written to standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Args;
using Xamarin.Forms;

namespace FFImageLoading.Args
{
    public class SuccessEventArgs : EventArgs
    {
        public SuccessEventArgs(string source, long byteCount)
        {
            Source = source;
            ByteCount = byteCount;
        }

        /// <summary>The address or path that was loaded.</summary>
        public string Source { get; }

        /// <summary>Bytes read; 0 when the image came from the cache.</summary>
        public long ByteCount { get; }
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(
            nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty SuccessCommandProperty = BindableProperty.Create(
            nameof(SuccessCommand), typeof(ICommand), typeof(CachedImage), null);

        public static readonly BindableProperty CacheDurationProperty = BindableProperty.Create(
            nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage), null);

        public static readonly BindableProperty RetryCountProperty = BindableProperty.Create(
            nameof(RetryCount), typeof(int), typeof(CachedImage), 3);

        public static readonly BindableProperty RetryDelayProperty = BindableProperty.Create(
            nameof(RetryDelay), typeof(int), typeof(CachedImage), 250);

        private static readonly HttpClient Http = new HttpClient();
        private static readonly Dictionary<string, DateTime> CachedUntil = new Dictionary<string, DateTime>();

        private int _loadNumber;

        public event EventHandler<SuccessEventArgs> Success;

        /// <summary>Only drawing uses it; kept so that XAML can set it.</summary>
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        /// <summary>Run with the SuccessEventArgs after each successful load.</summary>
        public ICommand SuccessCommand
        {
            get => (ICommand)GetValue(SuccessCommandProperty);
            set => SetValue(SuccessCommandProperty, value);
        }

        /// <summary>How long a loaded web image counts as cached (XAML "10" is ten days).</summary>
        public TimeSpan? CacheDuration
        {
            get => (TimeSpan?)GetValue(CacheDurationProperty);
            set => SetValue(CacheDurationProperty, value);
        }

        /// <summary>Further attempts after a failed download.</summary>
        public int RetryCount
        {
            get => (int)GetValue(RetryCountProperty);
            set => SetValue(RetryCountProperty, value);
        }

        /// <summary>Milliseconds between download attempts.</summary>
        public int RetryDelay
        {
            get => (int)GetValue(RetryDelayProperty);
            set => SetValue(RetryDelayProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
            {
                Load();
            }
        }

        private async void Load()
        {
            var number = ++_loadNumber;

            // Loading starts after the current round of property changes, as it would once the view
            // is on screen, so that bindings set in the same round (SuccessCommand) are in place.
            await Task.Yield();
            var source = Source;
            if (number != _loadNumber || source == null || source.IsEmpty)
            {
                return;
            }

            SuccessEventArgs result;
            try
            {
                result = await Fetch(source);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[image] could not load {Describe(source)}: {e.Message}");
                return;
            }

            // A newer source replaced this one while it loaded.
            if (number != _loadNumber)
            {
                return;
            }

            Success?.Invoke(this, result);
            if (SuccessCommand?.CanExecute(result) == true)
            {
                SuccessCommand.Execute(result);
            }
        }

        private async Task<SuccessEventArgs> Fetch(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uriSource when uriSource.Uri.IsFile:
                    return FromFile(uriSource.Uri.LocalPath);
                case UriImageSource uriSource:
                    return await Download(uriSource.Uri);
                case FileImageSource fileSource:
                    return FromFile(fileSource.File);
                case StreamImageSource streamSource:
                    using (var stream = await streamSource.Stream(CancellationToken.None))
                    {
                        var count = await ReadAll(stream);
                        return new SuccessEventArgs("stream", count);
                    }
                default:
                    // Font glyphs and the like are drawn, not loaded.
                    return new SuccessEventArgs(source.ToString(), 0);
            }
        }

        private async Task<SuccessEventArgs> Download(Uri uri)
        {
            var key = uri.AbsoluteUri;
            lock (CachedUntil)
            {
                if (CachedUntil.TryGetValue(key, out var until) && until > DateTime.UtcNow)
                {
                    return new SuccessEventArgs(key, 0);
                }
            }

            var attempt = 0;
            while (true)
            {
                try
                {
                    var bytes = await Http.GetByteArrayAsync(uri);
                    if (bytes.Length == 0)
                    {
                        throw new InvalidDataException("the answer is empty");
                    }

                    var duration = CacheDuration;
                    lock (CachedUntil)
                    {
                        CachedUntil[key] = duration.HasValue && duration.Value < DateTime.MaxValue - DateTime.UtcNow
                            ? DateTime.UtcNow + duration.Value
                            : DateTime.MaxValue;
                    }

                    return new SuccessEventArgs(key, bytes.Length);
                }
                catch (Exception) when (attempt < RetryCount)
                {
                    attempt++;
                    await Task.Delay(Math.Max(0, RetryDelay));
                }
            }
        }

        private static SuccessEventArgs FromFile(string path)
        {
            var info = new FileInfo(path);
            if (!info.Exists || info.Length == 0)
            {
                throw new FileNotFoundException("no such image file", path);
            }

            return new SuccessEventArgs(info.FullName, info.Length);
        }

        private static async Task<long> ReadAll(Stream stream)
        {
            var buffer = new byte[81920];
            long total = 0;
            int read;
            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                total += read;
            }

            if (total == 0)
            {
                throw new InvalidDataException("the stream is empty");
            }

            return total;
        }

        private static string Describe(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uriSource:
                    return uriSource.Uri?.ToString();
                case FileImageSource fileSource:
                    return fileSource.File;
                default:
                    return source.GetType().Name;
            }
        }
    }
}
