/*
 * Body text with an update flag and a server modified date string.
 */
namespace talreZa.Commerce.Mobile.App.Models
{
    public class Topic
    {
        public string Body { get; set; }
        public bool NeedUpdate { get; set; }
        public string ServerModifiedDate { get; set; }
    }
}
