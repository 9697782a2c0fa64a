/*
 * XAML markup extension that loads Source as an embedded resource from the assembly that holds
 * this class.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talreZa.Commerce.Mobile.App.Common
{
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
        }
    }
}
