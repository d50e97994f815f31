// Part of the stand-in for the Xamarin.Essentials package: Browser and Launcher print what they
// would open (a web address, or a file with its size) to standard output.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            return OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
        }

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            if (!uri.IsAbsoluteUri)
            {
                throw new ArgumentException($"\"{uri}\" is not an absolute address.", nameof(uri));
            }

            var where = launchMode == BrowserLaunchMode.External ? " (external)" : "";
            // Prints the address instead of opening it in a browser as Xamarin.Essentials does.
            Console.WriteLine($"[browser] open {uri.AbsoluteUri}{where}");
            return Task.CompletedTask;
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                throw new ArgumentNullException(nameof(fullPath));
            }

            FullPath = Path.GetFullPath(fullPath);
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }

        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var info = new FileInfo(request.File.FullPath);
            if (!info.Exists)
            {
                throw new FileNotFoundException("There is no file to open.", info.FullName);
            }

            var title = string.IsNullOrEmpty(request.Title) ? "" : $" \"{request.Title}\"";
            // Prints the file instead of handing it to another app to open as Xamarin.Essentials
            // does.
            Console.WriteLine($"[launcher] open file {info.FullName} ({info.Length} bytes){title}");
            return Task.CompletedTask;
        }
    }
}
