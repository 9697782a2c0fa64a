#pragma warning disable AD0001
namespace talreZa.Commerce.Mobile.App.Views
{
    using System.Diagnostics.CodeAnalysis;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ProductView : Xamarin.Forms.ContentView
    {
    }
}
