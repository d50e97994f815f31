
namespace RalneNix.Core
{
    /// <summary>
    /// Maps a MIME type to a file extension, so that a downloaded file can be saved under a name
    /// the device knows how to open.
    /// </summary>
    public interface IMimeTypeService
    {
        /// <summary>
        /// Return the file extension based upon the MimeType. 
        /// Relies on Mime like types to return an extension that the device can open
        /// with platform presenter.
        /// </summary>
        /// <returns>The file extension.</returns>
        /// <param name="mimeType">Mime type.</param>
        string GetFileExtension(string mimeType);
    }
}
