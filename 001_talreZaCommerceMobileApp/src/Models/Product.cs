/*
 * A product with description, price, image URL and condiment groups; CondimentGroups may be null.
 */
using System.Collections.Generic;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class Product
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string FullDescription { get; set; }
        public decimal OriginalPrice { get; set; }
        public string ImageUrl { get; set; }
        public List<CondimentGroup> CondimentGroups { get; set; }
    }
}
