using System.Collections.Generic;
using PropertyChanged;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// One field of a messaging form. The views bind to it two-way and restyle it on IsValid, so
    /// every property raises PropertyChanged.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class FormItem
    {
        /// <summary>
        /// The kind of field: "FormItemTextBox", "FormItemDropDown", "FormItemCheckBox",
        /// "FormItemRadioButton", "FormItemTextArea", "FormItemText", "FormItemLink" or
        /// "FormItemHidden".
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The key the value is sent under; radio buttons of one group share it.
        /// </summary>
        public string FieldTag { get; set; }

        public string Label { get; set; }

        public string Value { get; set; }

        public bool Checked { get; set; }

        public bool Required { get; set; }

        /// <summary>
        /// Set by the form's validation; true until a check fails, so an untouched form shows no
        /// errors.
        /// </summary>
        public bool IsValid { get; set; } = true;

        /// <summary>
        /// 1 shows the field and 0 hides it; shown unless the server says otherwise.
        /// </summary>
        public int ViewVisible { get; set; } = 1;

        /// <summary>
        /// The choices of a drop-down; never null.
        /// </summary>
        public List<DropDownItem> Items { get; set; } = new List<DropDownItem>();
    }
}
