namespace RalneNix.Models
{
    /// <summary>
    /// Name and Value are both plain strings. Any typed setting has to be parsed by the caller,
    /// which must also handle a missing or malformed Value.
    /// </summary>
    public interface ISetting
    {
        /// <summary>
        /// The name of the Setting
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The value of the Setting
        /// </summary>
        string Value { get; set; }
    }
}
