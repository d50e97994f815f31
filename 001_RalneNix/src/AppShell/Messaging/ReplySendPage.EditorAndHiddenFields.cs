/*
 * Builds two row views in code for the reply page. The editable row has a required-field asterisk,
 * a label that turns red when its item is invalid, and an auto-growing editor. The other row is
 * always hidden and shows only the label. Both rows take their data from the BindingContext they
 * receive, through the property names ViewVisible, Required, Label, IsValid and Value. Padding and
 * the converter are looked up by key, first in the page's resources and then in the application's,
 * and a missing key throws.
 */
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Controls;
using Refit;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("AppShell/Messaging/ReplySendPage.xaml")]
    public partial class ReplySendPage : BaseShellPage
    {
        private View CreateEditorFieldView()
        {
            var container = new StackLayout
            {
                Padding = (Thickness)FindStaticResource("RowPadding")
            };
            // The whole row's visibility comes from the integer ViewVisible, mapped to a bool
            // through the converter stored under IntToBool.
            container.SetBinding(IsVisibleProperty,
                new Binding("ViewVisible", converter: (IValueConverter)FindStaticResource("IntToBool")));

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var requiredMarker = new Label
            {
                Text = "*",
                TextColor = Color.Red
            };
            requiredMarker.SetBinding(IsVisibleProperty, "Required");
            header.Children.Add(requiredMarker);

            var fieldLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            fieldLabel.SetBinding(Label.TextProperty, "Label");

            // The label is red only while the IsValid binding matches this trigger's Value;
            // otherwise it keeps its default color.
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
            header.Children.Add(fieldLabel);

            container.Children.Add(header);

            var editor = new CustomHeightEditor
            {
                StyleId = "editor",
                AutoSize = EditorAutoSizeOption.TextChanges
            };
            // TwoWay mode is what writes typed text back into the bound Value.
            editor.SetBinding(Editor.TextProperty, "Value", BindingMode.TwoWay);
            container.Children.Add(editor);

            return container;
        }

        private View CreateHiddenFieldView()
        {
            // IsVisible is fixed to false rather than bound, so this row never appears.
            var container = new StackLayout
            {
                Padding = (Thickness)FindStaticResource("RowPadding"),
                IsVisible = false
            };

            var fieldLabel = new Label();
            fieldLabel.SetBinding(Label.TextProperty, "Label");
            container.Children.Add(fieldLabel);

            return container;
        }

        private object FindStaticResource(string key)
        {
            // Page resources are searched before application resources, so a page key hides an
            // application key of the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // A missing key fails while the view is being built, not later during layout.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
