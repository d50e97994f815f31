using System;
using System.IO;

namespace RalneNix.Core
{
    /// <summary>
    /// The ID card image kept on the device, so it can be shown without a server.
    /// </summary>
    public class IdCardHelper
    {
        private const string IdCardFileName = "idcard.png";

        private const Environment.SpecialFolder IdCardFolder = Environment.SpecialFolder.LocalApplicationData;

        private readonly FileDownloadHelper fileDownloadHelper = new FileDownloadHelper(IdCardFolder);

        public string IdCardLocation => Path.Combine(Environment.GetFolderPath(IdCardFolder), IdCardFileName);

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
