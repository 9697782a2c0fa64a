/*
 * XAML markup extension that loads a file image, appending ".png" to the name given in
 * ImageSource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class ImageSourceExtension : IMarkupExtension
    {
        public string ImageSource { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Xamarin.Forms.ImageSource.FromFile(ImageSource + ".png");
        }
    }
}
