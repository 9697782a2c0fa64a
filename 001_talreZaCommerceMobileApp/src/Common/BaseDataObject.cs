/*
 * Empty subclass of ObservableObject, kept as a common base for data objects.
 */
namespace talreZa.Commerce.Mobile.App.Common
{
    public class BaseDataObject : ObservableObject
    {
    }
}
