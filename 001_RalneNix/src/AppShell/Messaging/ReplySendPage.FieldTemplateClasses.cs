/*
 * Builds each field's row view in code for the page's templated lists and resolves shared
 * resources by key. The page assigns parentValues and root to a template object before calling
 * LoadDataTemplate. That method looks up RowPadding and IntToBool through FindStaticResource,
 * which searches the parent elements first and then the application resources. The entry template
 * adds a required marker, a caption that turns red when the field is invalid, and a two-way bound
 * text entry; the label template shows only the caption.
 */
using RalneNix.AppShell.ViewModels.Messaging;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
	public partial class ReplySendPage : BaseShellPage
	{
        /// <summary>
        /// Returns the first match in parentValues array order, so an earlier parent's resource
        /// shadows a later parent's and the application's. A null array skips straight to the
        /// application lookup.
        /// </summary>
        private static object FindStaticResource(object[] parentValues, string key)
        {
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }
            }

            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            // A missing key throws here instead of returning null, so callers' casts never receive
            // a null result.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private sealed class EntryFieldTemplate
        {
            internal object[] parentValues;

            internal ReplySendPage root;

            internal object LoadDataTemplate()
            {
                var container = new StackLayout
                {
                    Padding = (Thickness)FindStaticResource(parentValues, "RowPadding")
                };
                // The whole row's visibility follows ViewVisible, passed through the converter
                // stored under IntToBool, so a field can be hidden without removing it from the
                // list.
                container.SetBinding(VisualElement.IsVisibleProperty, new Binding("ViewVisible", converter: (IValueConverter)FindStaticResource(parentValues, "IntToBool")));

                var header = new StackLayout { Orientation = StackOrientation.Horizontal };

                var requiredMark = new Label { Text = "*", TextColor = Color.Red };
                // The asterisk is visible only while the item's Required value is true.
                requiredMark.SetBinding(VisualElement.IsVisibleProperty, "Required");
                header.Children.Add(requiredMark);

                var caption = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                caption.SetBinding(Label.TextProperty, "Label");

                // The red setter applies while the bound IsValid value matches the trigger Value;
                // once it stops matching, the caption returns to its default colour.
                var invalidTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsValid"),
                    Value = "False"
                };
                invalidTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
                caption.Triggers.Add(invalidTrigger);
                header.Children.Add(caption);

                container.Children.Add(header);

                var valueEntry = new Entry();
                // TwoWay keeps the bound item's Value in step with what the user types, not only
                // with what the item supplies.
                valueEntry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);
                container.Children.Add(valueEntry);

                return container;
            }
        }

        private sealed class LabelFieldTemplate
        {
            internal object[] parentValues;

            internal ReplySendPage root;

            internal object LoadDataTemplate()
            {
                var container = new StackLayout
                {
                    Padding = (Thickness)FindStaticResource(parentValues, "RowPadding")
                };
                // Uses the same padding and visibility rule as the entry row, so both kinds of
                // field hide and space the same way.
                container.SetBinding(VisualElement.IsVisibleProperty, new Binding("ViewVisible", converter: (IValueConverter)FindStaticResource(parentValues, "IntToBool")));

                var caption = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
                caption.SetBinding(Label.TextProperty, "Label");
                container.Children.Add(caption);

                return container;
            }
        }

        private sealed partial class mi
        {
            internal object[] parentValues;

            internal ReplySendPage root;
        }

    }
}
