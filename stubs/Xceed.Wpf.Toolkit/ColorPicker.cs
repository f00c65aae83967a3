// Stand-in for the ColorPicker of Extended.Wpf.Toolkit, which NuGet does not serve here.
// It shows the selected colour as a swatch beside its "#AARRGGBB" text, and takes a colour typed
// into the text (a name or "#AARRGGBB") when the box loses focus.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : TextBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ColorPicker)d).ShowColor()));

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public ColorPicker()
        {
            BorderThickness = new Thickness(20, 1, 1, 1);
        }

        private void ShowColor()
        {
            Text = SelectedColor?.ToString() ?? "";
            BorderBrush = SelectedColor.HasValue ? new SolidColorBrush(SelectedColor.Value) : null;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            try
            {
                SelectedColor = (Color)ColorConverter.ConvertFromString(Text);
            }
            catch (FormatException)
            {
                ShowColor();
            }
        }
    }
}
