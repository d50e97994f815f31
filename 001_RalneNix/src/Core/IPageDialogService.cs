namespace RalneNix.Core
{
    using System.Threading.Tasks;
    using Xamarin.Forms;

    /// <summary>
    /// Page dialog service provides an interface for a dialog service.
    /// </summary>
    public interface IPageDialogService
    {
        /// <summary>
        /// Alert with the specified title, message and cancel.
        /// </summary>
        /// <returns>The alert.</returns>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="cancel">Cancel.</param>
        Task Alert(string title, string message, string cancel);
    }
}
