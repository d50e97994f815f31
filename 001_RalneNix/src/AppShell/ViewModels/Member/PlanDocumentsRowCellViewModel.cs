/*
 * Row view model for one plan document. Tapping it runs HandleClick, which makes sure the title
 * has a file extension, saves the file into the application-data folder under that title, and asks
 * the OS to open the saved copy.
 */
using System;
using System.IO;
using RalneNix.Core;
using RalneNix.Properties;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class PlanDocumentsRowCellViewModel
    {
        public Command OnClick { get; }

        public string Title { get; set; }

        public string DownloadUrl { get; set; }

        public string MimeType { get; set; }

        public PlanDocumentsRowCellViewModel()
        {
            OnClick = new Command(HandleClick);
        }

        private async void HandleClick()
        {

            // The extension comes from the MIME type service if it knows one, or else from the
            // download URL. For example, Title "Summary" with a MIME type mapped to "pdf" becomes
            // "Summary.pdf". Title is changed in place, so a later tap skips this step once an
            // extension was added.
            if (!Path.HasExtension(Title))
            {
                var mimeTypeService = DependencyService.Get<IMimeTypeService>();

                var extension = mimeTypeService.GetFileExtension(MimeType);

                if (string.IsNullOrEmpty(extension))
                {
                    Title += Path.GetExtension(DownloadUrl);
                }
                else
                {
                    Title += "." + extension;
                }
            }

            var fileDownloadHelper = new FileDownloadHelper(Environment.SpecialFolder.ApplicationData);

            // The file is opened only when saving succeeds. If saving fails, nothing is shown.
            if (fileDownloadHelper.SaveFileFromUrl(DownloadUrl, Title, out string localFilePath))
            {
                await Launcher.OpenAsync(new OpenFileRequest
                {
                    Title = HxResources.OpenDocumentPrompt,
                    File = new ReadOnlyFile(localFilePath)
                });
            }
        }
    }
}
