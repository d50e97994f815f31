using System.IO;
using Xamarin.Essentials;

namespace RalneNix.Core
{
    /// <summary>
    /// The ID card image kept on the device, so it can be shown without a server.
    /// </summary>
    public class IdCardHelper
    {
        private const string IdCardFileName = "idcard.png";

        private readonly FileDownloadHelper fileDownloadHelper = new FileDownloadHelper(FileSystem.AppDataDirectory);

        public string IdCardLocation => Path.Combine(FileSystem.AppDataDirectory, IdCardFileName);

        public bool IsIdCardSaved()
        {
            return fileDownloadHelper.FileExists(IdCardFileName);
        }

        public bool SaveIdCard(string url)
        {
            return fileDownloadHelper.SaveFileFromUrl(url, IdCardFileName, out _);
        }
    }
}
