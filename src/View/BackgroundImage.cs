/*
 * Extends the Xamarin.Forms Image with two one-way bindable properties: AnimateImage, an
 * ImageSource, and AnimateLength, an int that defaults to 0. Both can be set from XAML bindings.
 * Each property's change callback writes the new value back through the CLR setter, which stores
 * it with SetValue.
 */
using Xamarin.Forms;

namespace CYDEVEX.View
{
    public class BackgroundImage : Image
    {
        public static BindableProperty AnimateImageProperty = BindableProperty.Create(nameof(AnimateImage), typeof(ImageSource), typeof(BackgroundImage),
            defaultBindingMode: BindingMode.OneWay, propertyChanged: (BindableObject bindable, object oldValue, object newValue) => { (bindable as BackgroundImage).AnimateImage = (ImageSource)newValue; });
        public ImageSource AnimateImage { get => (ImageSource)GetValue(AnimateImageProperty); set => SetValue(AnimateImageProperty, value); }

        public static BindableProperty AnimateLengthProperty = BindableProperty.Create(nameof(AnimateLength), typeof(int), typeof(BackgroundImage), defaultValue: 0,
            defaultBindingMode: BindingMode.OneWay, propertyChanged: (BindableObject bindable, object oldValue, object newValue) => { (bindable as BackgroundImage).AnimateLength = (int)newValue; });
        public int AnimateLength { get => (int)GetValue(AnimateLengthProperty); set => SetValue(AnimateLengthProperty, value); }
    }
}
