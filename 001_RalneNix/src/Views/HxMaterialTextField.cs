/*
 * Extends the Material text field with the bindable properties IsReadOnly and TrailingIcon. Their
 * change callbacks copy the new value onto elements found by name inside the control: the Entry
 * called entry and the MaterialIcon called trailingIcon. The CLR setters skip equal values and go
 * through SetValue, which runs the callbacks. For Date input, the icon is also made visible and
 * turned 90 degrees.
 */
using XF.Material.Forms.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class HxMaterialTextField : MaterialTextField
    {
        public static readonly BindableProperty IsReadOnlyProperty =
            BindableProperty.Create(
                propertyName: "IsReadOnly",
                returnType: typeof(bool),
                declaringType: typeof(HxMaterialTextField),
                defaultValue: false,
                propertyChanged: IsReadOnlyPropertyChanged
            );

        public static readonly BindableProperty TrailingIconProperty =
            BindableProperty.Create(
                propertyName: "TrailingIcon",
                returnType: typeof(ImageSource),
                declaringType: typeof(HxMaterialTextField),
                defaultValue: null,
                propertyChanged: TrailingIconPropertyChanged
            );

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set
            {
                if (IsReadOnly == value)
                    return;

                SetValue(IsReadOnlyProperty, value);
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        public ImageSource TrailingIcon
        {
            get => (ImageSource)GetValue(TrailingIconProperty);
            set
            {
                if (System.Object.Equals(TrailingIcon, value))
                    return;

                SetValue(TrailingIconProperty, value);
                OnPropertyChanged(nameof(TrailingIcon));
            }
        }

        /// <summary>
        /// control.IsReadOnly already holds the new value when this callback runs. If source is not
        /// this type, or no element named entry is found, nothing is copied.
        /// </summary>
        private static void IsReadOnlyPropertyChanged(BindableObject source, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            var control = source as HxMaterialTextField;
            var entry = control?.FindByName<Entry>("entry");

            if (entry != null)
                entry.IsReadOnly = control.IsReadOnly;
        }

        private static void TrailingIconPropertyChanged(BindableObject source, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            var control = source as HxMaterialTextField;
            var icon = control?.FindByName<MaterialIcon>("trailingIcon");

            if (icon != null)
            {
                icon.Source = control.TrailingIcon;

                // Only the Date input type changes the icon's visibility and rotation. For other
                // input types this code leaves both untouched.
                if (control.InputType == MaterialTextFieldInputType.Date)
                {
                    icon.IsVisible = true;
                    icon.Rotation = 90f;
                }
            }
        }
    }
}
