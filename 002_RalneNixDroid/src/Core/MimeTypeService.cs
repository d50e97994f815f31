/*
 * Maps a MIME type to a file extension through Android's MimeTypeMap; returns null when the type
 * is unknown.
 */
using Android.Webkit;
using RalneNix.Core;

[assembly: Xamarin.Forms.Dependency(typeof(RalneNix.Droid.Core.MimeTypeService))]
namespace RalneNix.Droid.Core
{
    public class MimeTypeService: IMimeTypeService
    {
        public string GetFileExtension(string mimeType)
        {
            return MimeTypeMap.Singleton?.GetExtensionFromMimeType(mimeType);
        }
    }
}
