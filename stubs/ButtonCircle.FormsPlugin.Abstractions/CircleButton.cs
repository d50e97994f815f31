// Stand-in for the ButtonCircle.FormsPlugin package: CircleButton, a round Button showing a glyph
// of an icon font. Without a renderer to draw the glyph, the icon's name becomes the button's text,
// so a text-mode host shows it (Icon="add" reads "add").
using Xamarin.Forms;

namespace ButtonCircle.FormsPlugin.Abstractions
{
    public enum FontIconType
    {
        Material
    }

    public class CircleButton : Button
    {
        public static readonly BindableProperty FontIconProperty = BindableProperty.Create(
            nameof(FontIcon), typeof(FontIconType), typeof(CircleButton), FontIconType.Material);

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            nameof(Icon), typeof(string), typeof(CircleButton), null,
            propertyChanged: (b, o, n) => ((CircleButton)b).OnIconChanged((string)o, (string)n));

        public FontIconType FontIcon
        {
            get => (FontIconType)GetValue(FontIconProperty);
            set => SetValue(FontIconProperty, value);
        }

        /// <summary>The name of the glyph in the icon font.</summary>
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        private void OnIconChanged(string oldIcon, string newIcon)
        {
            // Text set by anyone else is kept.
            if (string.IsNullOrEmpty(Text) || Text == oldIcon)
            {
                Text = newIcon;
            }
        }
    }
}
