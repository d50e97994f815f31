/*
 * Maps each form field to the data template that renders it, choosing by the string in the item's
 * Type property. The templates are plain settable properties set wherever the selector is
 * declared, and the selector returns whatever object the matching property holds when it is asked.
 */
using System;
using RalneNix.Models.Messaging;
using Xamarin.Forms;

namespace RalneNix.AppShell.Components.ExrFieldCards
{
    public class ExrDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DropDownTemplate { get; set; }
        public DataTemplate TextAreaTemplate { get; set; }
        public DataTemplate TextFieldTemplate { get; set; }
        public DataTemplate CheckBoxTemplate { get; set; }
        public DataTemplate TextLabelTemplate { get; set; }
        public DataTemplate LinkLabelTemplate { get; set; }
        public DataTemplate RadioButtonTemplate { get; set; }
        public DataTemplate HiddenTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // variable for ease of typing
            FormItem formItem = item as FormItem;

            switch (formItem.Type)
            {
                // Matching is exact and case-sensitive, so a Type of "formitemtextbox" does not
                // reach this case and falls through to the default.
                case "FormItemTextBox":
                    return TextFieldTemplate;
                case "FormItemDropDown":
                    return DropDownTemplate;
                case "FormItemCheckBox":
                    return CheckBoxTemplate;
                case "FormItemRadioButton":
                    return RadioButtonTemplate;
                case "FormItemTextArea":
                    return TextAreaTemplate;
                case "FormItemText":
                    return TextLabelTemplate;
                case "FormItemLink":
                    return LinkLabelTemplate;
                case "FormItemHidden":
                    return HiddenTemplate;
                // An unrecognized field type gets the hidden template, so the item has nothing to display.
                default:
                    return HiddenTemplate;
            }
        }
    }
}
