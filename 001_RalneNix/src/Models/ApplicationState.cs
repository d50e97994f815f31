namespace RalneNix.Models
{
    /// <summary>
    /// Application sttates, indicating whetehr this is an unauthenticated public-only session, a fully 
    /// authenticated session, or an instance that has not yet been configured.
    /// </summary>
    public enum ApplicationState
    {
        /// <summary>
        /// Uninitialized instance; typically this is the first launch of the application in its
        /// current CodeHash signature (i.e. not available on first-ever launch, but available
        /// on subsequent ones).
        /// </summary>
        Uninitialized = 0,

        /// <summary>
        /// The application is running in a "public" mode; it will not have access to any personal data.
        /// </summary>
        Public = 1,

        /// <summary>
        /// The application is running in an authenticated, "private" state.
        /// </summary>
        Private = 2
    }
}
