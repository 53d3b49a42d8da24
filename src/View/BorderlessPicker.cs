using Xamarin.Forms;

namespace CYDEVEX.View
{
    /// <summary>
    /// Picker with a bindable BorderColor that binds one way; the constructor starts it as
    /// Color.Default (no color).
    /// </summary>
    public class BorderlessPicker : Picker
    {
        public static BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(BorderlessPicker),
            defaultBindingMode: BindingMode.OneWay, propertyChanged: (BindableObject bindable, object oldValue, object newValue) => { (bindable as BorderlessPicker).BorderColor = (Color)newValue; });
        public Color? BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

        public BorderlessPicker() : base()
        {
            BorderColor = Color.Default;
        }
    }
}
