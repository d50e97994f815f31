/*
 * Downloads a URL's bytes and writes them to a file named under one base folder, which is fixed at
 * construction from a special folder or an explicit path.
 */
using System;
using System.IO;
using System.Net;

namespace RalneNix.Core
{
    public class FileDownloadHelper
    {
        private string folderPath { get; set; }
        public FileDownloadHelper(Environment.SpecialFolder folderId)
        {
            folderPath = Environment.GetFolderPath(folderId);
        }
        public FileDownloadHelper(string folderPath)
        {
            this.folderPath = folderPath;
        }
        private string GetFilePath(string fileName)
        {
            return Path.Combine(folderPath, fileName);
        }
        public bool SaveFileFromUrl(string fileUrl, string fileName, out string fullFilePath)
        {
            // The out path is set before the download, so callers get it even when the method
            // returns false.
            fullFilePath = GetFilePath(fileName);

            try
            {
                using WebClient webClient = new WebClient();
                byte[] data = webClient.DownloadData(fileUrl);

                File.WriteAllBytes(fullFilePath, data);

                // Success is confirmed by checking that the file now exists, not just that the
                // write returned.
                return FileExists(fileName);
            }
            catch
            {
                // Any download or write exception becomes a false result with no error detail.
                return false;
            }
        }
        public bool FileExists(string fileName)
        {

            return File.Exists(GetFilePath(fileName));
        }
    }
}
