/*
 * Builds, in code, the row views for the field list on the messaging send page. The editable row
 * has a required marker, a label that turns red when invalid and an auto-growing editor; the
 * hidden row holds only a label. Both templates get shared resources through FindResource, which
 * searches the given parents in order and then the application resources. Each row's root layout
 * gets its own name scope.
 */
using System;
using System.Collections.Generic;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.AppShell.Tools;
using RalneNix.Controls;
using RalneNix.Core;
using RalneNix.Exceptions;
using RalneNix.Models.ServiceModel;
using RalneNix.Services;
using RalneNix.AppShell.Views.Parts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpSelectedProcess), "processdetail")]
    public partial class MessagingSendPage : BaseShellPage
    {
        /// <summary>
        /// Returns the first match in parent order, so a key defined on an earlier parent hides the
        /// same key on later ones.
        /// </summary>
        private static object FindResource(IEnumerable<object> parents, string key)
        {
            if (parents != null)
            {
                foreach (var parent in parents)
                {
                    if (parent is VisualElement element && element.Resources != null
                        && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }
            }

            // Reached when parents is null or no parent element holds the key.
            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            // The templates cast the result straight to Thickness, so "RowPadding" must resolve
            // somewhere, or unboxing null throws.
            return null;
        }

        private sealed partial class EditableFieldTemplate
        {
            internal object LoadDataTemplate()
            {
                var layout = new StackLayout();
                var nameScope = new NameScope();
                // A fresh scope per row keeps the "editor" name from clashing when many rows are
                // built.
                NameScope.SetNameScope(layout, nameScope);

                var editor = new CustomHeightEditor();
                ((INameScope)nameScope).RegisterName("editor", editor);
                // Keeps any StyleId already set and only fills in the registered name when none
                // exists.
                if (editor.StyleId == null)
                {
                    editor.StyleId = "editor";
                }

                layout.Padding = (Thickness)FindResource(parentValues, "RowPadding");
                // The row's visibility follows the integer ViewVisible through the IntToBool
                // converter.
                layout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ViewVisible")
                {
                    Converter = (IValueConverter)FindResource(parentValues, "IntToBool")
                });

                var header = new StackLayout { Orientation = StackOrientation.Horizontal };

                var requiredMark = new Label { Text = "*", TextColor = Color.Red };
                requiredMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("Required"));
                header.Children.Add(requiredMark);

                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding("Label"));
                label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                // While the bound IsValid matches "False", the setter turns the label red;
                // otherwise it keeps its default color.
                var invalidTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsValid"),
                    Value = "False"
                };
                invalidTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
                label.Triggers.Add(invalidTrigger);
                header.Children.Add(label);

                layout.Children.Add(header);

                // The editor grows as text is entered instead of keeping a fixed height.
                editor.AutoSize = EditorAutoSizeOption.TextChanges;
                // Two-way binding writes typed text back into the item's Value.
                editor.SetBinding(Editor.TextProperty, new Binding("Value", BindingMode.TwoWay));
                layout.Children.Add(editor);

                return layout;
            }
        }

        private sealed class HiddenFieldTemplate
        {
            /// <summary>
            /// Parent objects searched by FindResource before the application resources.
            /// </summary>
            internal object[] parentValues;
            internal MessagingSendPage root;

            public HiddenFieldTemplate()
            {
            }

            internal object LoadDataTemplate()
            {
                var layout = new StackLayout();
                NameScope.SetNameScope(layout, new NameScope());

                layout.Padding = (Thickness)FindResource(parentValues, "RowPadding");
                // This row is never shown, whatever its data, but still binds Label.
                layout.IsVisible = false;

                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding("Label"));
                layout.Children.Add(label);

                return layout;
            }
        }
    }
}
