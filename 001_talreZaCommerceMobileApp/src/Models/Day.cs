/*
 * Weekdays from Monday, so Monday is 0 and Sunday is 6.
 */
namespace talreZa.Commerce.Mobile.App.Models
{
    public enum Day
    {
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }
}
