/*
 * Builds in code the data template for a picker-style form field on the send page. Each view has a
 * header, with an asterisk shown when Required is true and a label that turns red when IsValid
 * reads False, above a row holding a picker and a chevron icon. The bindings expect each bound
 * item to expose ViewVisible, Required, Label, IsValid and Items, and each element of Items to
 * expose Text. Selection changes and taps on the row go to this page's handlers. Resources resolve
 * from the page first and then from the application.
 */
using RalneNix.AppShell.ViewModels.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty("qpSelectedProcess", "processdetail")]
    public partial class MessagingSendPage : BaseShellPage
    {
        private DataTemplate CreatePickerFieldTemplate()
        {
            // The factory runs once per realised item, so every field gets its own view tree and
            // its own handler subscriptions.
            return new DataTemplate(CreatePickerFieldView);
        }

        private object CreatePickerFieldView()
        {
            var fieldLayout = new StackLayout
            {
                Padding = (Thickness)FindStaticResource("RowPadding")
            };
            // ViewVisible is an integer that the IntToBool resource converts, so the whole field
            // is hidden without removing it from the list.
            fieldLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ViewVisible", converter: (IValueConverter)FindStaticResource("IntToBool")));

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var requiredLabel = new Label
            {
                Text = "*",
                TextColor = Color.Red
            };
            requiredLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Required"));
            headerLayout.Children.Add(requiredLabel);

            var fieldLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            fieldLabel.SetBinding(Label.TextProperty, new Binding("Label"));

            var invalidTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsValid"),
                Value = "False"
            };
            invalidTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = Color.Red
            });
            fieldLabel.Triggers.Add(invalidTrigger);
            headerLayout.Children.Add(fieldLabel);

            fieldLayout.Children.Add(headerLayout);

            var pickerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            // The tap is attached to the whole row, not the button, because the button below is
            // disabled and cannot raise clicks itself.
            var chevronTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            chevronTap.Tapped += ChevronButtonTapped;
            pickerLayout.GestureRecognizers.Add(chevronTap);

            var valuePicker = new Picker
            {
                Title = "Please Select",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Text")
            };
            valuePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Items"));
            // The handler receives this picker as sender and can reach the field item through its
            // BindingContext.
            valuePicker.SelectedIndexChanged += AssignPickerValues;
            pickerLayout.Children.Add(valuePicker);

            // Rotating the right-chevron glyph by 90 degrees makes it point down, like a dropdown
            // arrow.
            var chevronButton = new Button
            {
                Rotation = 90d,
                WidthRequest = 48d,
                BackgroundColor = Color.Transparent,
                IsEnabled = false,
                BorderColor = Color.Transparent,
                ImageSource = new FontImageSource
                {
                    FontFamily = (string)FindStaticResource("ElviNiaFontFamily"),
                    Color = Color.Black,
                    Size = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    Glyph = (string)FindStaticResource("rightChevron")
                }
            };
            pickerLayout.Children.Add(chevronButton);

            fieldLayout.Children.Add(pickerLayout);

            return fieldLayout;
        }

        /// <summary>
        /// Looks up the page's own Resources first, so a page-level key overrides an
        /// application-wide key of the same name. If the page lacks the key, the application
        /// dictionary is indexed directly, with no existence check.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
