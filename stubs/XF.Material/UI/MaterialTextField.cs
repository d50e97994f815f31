// Part of the stand-in for the XF.Material package: MaterialTextField, built from plain Forms
// controls (an Entry named "entry", a MaterialIcon named "trailingIcon" and an error Label) so that
// any host that shows and types into an Entry can use it.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XF.Material.Forms.UI
{
    public enum MaterialTextFieldInputType
    {
        Default,
        Date,
        Email,
        Telephone
    }

    public class MaterialTextField : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(MaterialTextField), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((MaterialTextField)b).OnTextChanged((string)o, (string)n));

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(MaterialTextField), Color.Default,
            propertyChanged: (b, o, n) => ((MaterialTextField)b)._entry.TextColor = (Color)n);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            nameof(Placeholder), typeof(string), typeof(MaterialTextField), null,
            propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateLabels());

        public static readonly BindableProperty InputTypeProperty = BindableProperty.Create(
            nameof(InputType), typeof(MaterialTextFieldInputType), typeof(MaterialTextField), MaterialTextFieldInputType.Default,
            propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateKeyboard());

        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(
            nameof(ErrorText), typeof(string), typeof(MaterialTextField), null,
            propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateLabels());

        public static readonly BindableProperty HasErrorProperty = BindableProperty.Create(
            nameof(HasError), typeof(bool), typeof(MaterialTextField), false,
            propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateLabels());

        public static readonly BindableProperty FloatingPlaceholderEnabledProperty = BindableProperty.Create(
            nameof(FloatingPlaceholderEnabled), typeof(bool), typeof(MaterialTextField), true,
            propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateLabels());

        // Only drawing uses it; kept so that XAML can set it.
        public static readonly BindableProperty ShouldAnimateUnderlineProperty = BindableProperty.Create(
            nameof(ShouldAnimateUnderline), typeof(bool), typeof(MaterialTextField), true);

        private readonly Label _floatingPlaceholder = new Label { FontSize = 12, IsVisible = false };
        private readonly Entry _entry = new Entry();
        private readonly MaterialIcon _trailingIcon = new MaterialIcon { IsVisible = false };
        private readonly Label _errorLabel = new Label { FontSize = 12, TextColor = Color.Red, IsVisible = false };

        public MaterialTextField()
        {
            _entry.TextChanged += (sender, e) => Text = e.NewTextValue;

            var row = new Grid { ColumnSpacing = 0 };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.Children.Add(_entry, 0, 0);
            row.Children.Add(_trailingIcon, 1, 0);

            Content = new StackLayout { Spacing = 0, Children = { _floatingPlaceholder, row, _errorLabel } };

            // The parts get their own name scope, so FindByName("entry") finds them from the field.
            INameScope scope = new NameScope();
            NameScope.SetNameScope(this, scope);
            scope.RegisterName("entry", _entry);
            scope.RegisterName("trailingIcon", _trailingIcon);
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public MaterialTextFieldInputType InputType
        {
            get => (MaterialTextFieldInputType)GetValue(InputTypeProperty);
            set => SetValue(InputTypeProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public bool HasError
        {
            get => (bool)GetValue(HasErrorProperty);
            set => SetValue(HasErrorProperty, value);
        }

        public bool FloatingPlaceholderEnabled
        {
            get => (bool)GetValue(FloatingPlaceholderEnabledProperty);
            set => SetValue(FloatingPlaceholderEnabledProperty, value);
        }

        public bool ShouldAnimateUnderline
        {
            get => (bool)GetValue(ShouldAnimateUnderlineProperty);
            set => SetValue(ShouldAnimateUnderlineProperty, value);
        }

        private void OnTextChanged(string oldText, string newText)
        {
            if (_entry.Text != newText)
            {
                _entry.Text = newText;
            }

            UpdateLabels();
            TextChanged?.Invoke(this, new TextChangedEventArgs(oldText, newText));
        }

        private void UpdateKeyboard()
        {
            switch (InputType)
            {
                case MaterialTextFieldInputType.Email:
                    _entry.Keyboard = Keyboard.Email;
                    break;
                case MaterialTextFieldInputType.Telephone:
                    _entry.Keyboard = Keyboard.Telephone;
                    break;
                default:
                    _entry.Keyboard = Keyboard.Default;
                    break;
            }
        }

        private void UpdateLabels()
        {
            // The placeholder sits in the box while it is empty and floats above once there is text.
            var hasText = !string.IsNullOrEmpty(Text);
            _entry.Placeholder = Placeholder;
            _floatingPlaceholder.Text = Placeholder;
            _floatingPlaceholder.IsVisible = FloatingPlaceholderEnabled && hasText && !string.IsNullOrEmpty(Placeholder);
            _errorLabel.Text = ErrorText;
            _errorLabel.IsVisible = HasError && !string.IsNullOrEmpty(ErrorText);
        }
    }
}
