/*
 * Kinds of form items. Numbering starts at 1, so the default value 0 has no name.
 */
namespace RalneNix.Models.Messaging
{
    public enum FormItemType
    {
        TextBox = 1,
        DropDown = 2,
        CheckBox = 3,
        RadioButton = 4,
        TextArea = 5,
        Hidden = 6,
        Text = 7,
        Link = 8
    }
}
