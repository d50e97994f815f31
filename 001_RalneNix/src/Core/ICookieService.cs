namespace RalneNix.Core
{
    /// <summary>
    /// Provides a cross service with which cookies can be managed.
    /// </summary>
    public interface ICookieService
    {
        /// <summary>
        /// Removes every cookie the implementation manages. There is no per-cookie or per-domain
        /// variant.
        /// </summary>
        void ClearAll();
    }
}
