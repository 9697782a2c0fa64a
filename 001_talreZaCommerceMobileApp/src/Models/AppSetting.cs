/*
 * A key and value pair, both strings.
 */
namespace talreZa.Commerce.Mobile.App.Models
{
    public class AppSetting
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
