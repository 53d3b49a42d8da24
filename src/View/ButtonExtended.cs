/*
 * Button with an extra bindable ImageSource property that defaults to null, binds one-way by
 * default and can be set from markup or bindings.
 */
using Xamarin.Forms;

namespace CYDEVEX.View
{
    public class ButtonExtended : Button
    {
        public ButtonExtended() : base()
        {

        }

        public static BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ButtonExtended), null,
                BindingMode.OneWay, null, HandleImageSourceChangedPropertyChanged);

        /// <summary>
        /// Writes the new value back through the property setter, so the property ends up holding
        /// the value it was just given.
        /// </summary>
        static void HandleImageSourceChangedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ButtonExtended)bindable;
            control.ImageSource = (ImageSource)newValue;
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)this.GetValue(ButtonExtended.ImageSourceProperty); }
            set { SetValue(ButtonExtended.ImageSourceProperty, value); }
        }

    }
}
