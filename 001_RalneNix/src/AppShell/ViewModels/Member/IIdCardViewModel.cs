namespace RalneNix.AppShell.ViewModels.Member
{
    /// <summary>
    /// An ID card screen is member-driven, so it goes through the same record selection and refresh
    /// flow as other member screens.
    /// </summary>
    public interface IIdCardViewModel : IMemberDrivenViewModel
    {
        /// <summary>
        /// Indicates whether this card is a Client-Rendered card or is a server-rendered
        /// asset.
        /// </summary>
        bool IsClientRenderedCard { get; }

        /// <summary>
        /// Settable, unlike IsClientRenderedCard, which implementers derive.
        /// </summary>
        string IdCardName { get; set; }
    }
}
