/*
 * Three severity levels, Low to High, numbered 0 to 2.
 */
namespace talreZa.Commerce.Mobile.App.Services
{
    public enum ErrorSeverity
    {
        Low,
        Medium,
        High
    }
}
