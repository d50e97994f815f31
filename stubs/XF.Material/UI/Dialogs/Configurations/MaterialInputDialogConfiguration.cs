// Part of the stand-in for the XF.Material package: the settings of the input dialog. InputType
// picks the prompt's keyboard; TintColor is only for drawing.
using Xamarin.Forms;

namespace XF.Material.Forms.UI.Dialogs.Configurations
{
    public class MaterialInputDialogConfiguration
    {
        public MaterialTextFieldInputType InputType { get; set; }

        public Color TintColor { get; set; }
    }
}
