// Part of the stand-in for the XF.Material package: the Material controls, each made from the plain
// Forms control it stands for (Image, ActivityIndicator, CheckBox, RadioButton, Switch, Label), so
// a host that knows those controls can show and work them. The Material names of the state
// (IsSelected, IsActivated, Text) are kept in step with the plain control's state both ways.
using System;
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialIcon : Image
    {
    }

    public class MaterialCircularLoadingView : ActivityIndicator
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            nameof(TintColor), typeof(Color), typeof(MaterialCircularLoadingView), Color.Default,
            propertyChanged: (b, o, n) => ((MaterialCircularLoadingView)b).Color = (Color)n);

        public MaterialCircularLoadingView()
        {
            IsRunning = true;
        }

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }

    public class MaterialCheckbox : CheckBox
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected), typeof(bool), typeof(MaterialCheckbox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((MaterialCheckbox)b).Sync());

        public static readonly BindableProperty SelectedColorProperty = BindableProperty.Create(
            nameof(SelectedColor), typeof(Color), typeof(MaterialCheckbox), Color.Default,
            propertyChanged: (b, o, n) => ((MaterialCheckbox)b).Sync());

        public static readonly BindableProperty UnselectedColorProperty = BindableProperty.Create(
            nameof(UnselectedColor), typeof(Color), typeof(MaterialCheckbox), Color.Default,
            propertyChanged: (b, o, n) => ((MaterialCheckbox)b).Sync());

        public MaterialCheckbox()
        {
            CheckedChanged += (sender, e) => IsSelected = e.Value;
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public Color UnselectedColor
        {
            get => (Color)GetValue(UnselectedColorProperty);
            set => SetValue(UnselectedColorProperty, value);
        }

        private void Sync()
        {
            IsChecked = IsSelected;
            Color = IsSelected ? SelectedColor : UnselectedColor;
        }
    }

    public class SelectedChangedEventArgs : EventArgs
    {
        public SelectedChangedEventArgs(bool isSelected)
        {
            IsSelected = isSelected;
        }

        public bool IsSelected { get; }
    }

    public class MaterialRadioButton : RadioButton
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(MaterialRadioButton), null,
            propertyChanged: (b, o, n) => ((MaterialRadioButton)b).Content = n);

        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected), typeof(bool), typeof(MaterialRadioButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((MaterialRadioButton)b).OnSelectedChanged((bool)n));

        // Only drawing uses the colours; kept so that XAML and code can set them.
        public static readonly BindableProperty SelectedColorProperty = BindableProperty.Create(
            nameof(SelectedColor), typeof(Color), typeof(MaterialRadioButton), Color.Default);

        public static readonly BindableProperty UnselectedColorProperty = BindableProperty.Create(
            nameof(UnselectedColor), typeof(Color), typeof(MaterialRadioButton), Color.Default);

        public MaterialRadioButton()
        {
            CheckedChanged += (sender, e) => IsSelected = e.Value;
        }

        public event EventHandler<SelectedChangedEventArgs> SelectedChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public Color UnselectedColor
        {
            get => (Color)GetValue(UnselectedColorProperty);
            set => SetValue(UnselectedColorProperty, value);
        }

        private void OnSelectedChanged(bool selected)
        {
            IsChecked = selected;
            SelectedChanged?.Invoke(this, new SelectedChangedEventArgs(selected));
        }
    }

    public class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class MaterialSwitch : Switch
    {
        public static readonly BindableProperty IsActivatedProperty = BindableProperty.Create(
            nameof(IsActivated), typeof(bool), typeof(MaterialSwitch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((MaterialSwitch)b).OnActivatedChanged((bool)n));

        public MaterialSwitch()
        {
            Toggled += (sender, e) => IsActivated = e.Value;
        }

        public event EventHandler<ActivatedEventArgs> Activated;

        public bool IsActivated
        {
            get => (bool)GetValue(IsActivatedProperty);
            set => SetValue(IsActivatedProperty, value);
        }

        private void OnActivatedChanged(bool activated)
        {
            IsToggled = activated;
            Activated?.Invoke(this, new ActivatedEventArgs(activated));
        }
    }

    public class MaterialChip : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(MaterialChip), null,
            propertyChanged: (b, o, n) => ((MaterialChip)b)._label.Text = (string)n);

        private readonly Label _label = new Label { VerticalTextAlignment = TextAlignment.Center };

        public MaterialChip()
        {
            Padding = new Thickness(12, 6);
            Content = _label;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
