namespace RalneNix.Models;

/// <summary>
/// Text/value pair for list and radio controls.
/// </summary>
public class ListItem
{
    /// <summary>
    /// Doesn't normally work. Use the control in a RadioButtonGroup and specify the SelectedValue/SelectionChangedCommand.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Doesn't normally work. Use the control in a RadioButtonGroup and specify the SelectedValue/SelectionChangedCommand.
    /// </summary>
    public bool Selected { get; set; }

    public string Text { get; set; }

    public string Value { get; set; }

    /// <summary>
    /// Enabled and Selected stay false until set.
    /// </summary>
    public ListItem(string text, string value)
    {
        Text = text;
        Value = value;
    }
}
