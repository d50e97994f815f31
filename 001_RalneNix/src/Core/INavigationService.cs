using System.Threading.Tasks;
using Xamarin.Forms;

namespace RalneNix.Core
{

    /// <summary>
    /// Navigation service abstracts the xamarin forms navigation implementation.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Sets the root navigation page with the specified master and new page.
        /// </summary>
        /// <returns>An asynchronous <see cref="MasterDetailPage.Detail"/> set task operation.</returns>
        /// <param name="masterPage">Master page.</param>
        /// <param name="newPage">New page.</param>
        Task SetRootNavigationPageAsync(MasterDetailPage masterPage, Page newPage);
    }
}
