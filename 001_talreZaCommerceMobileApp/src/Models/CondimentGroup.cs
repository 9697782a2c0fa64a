/*
 * A group of condiment items tied to a product by ProductId, with a flag for multiple options.
 */
using System.Collections.Generic;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class CondimentGroup
    {
        public int CondimentGroupID { get; set; }
        public int ProductId { get; set; }
        public string Description { get; set; }
        public bool IsMultipleOption { get; set; }
        public List<CondimentItem> Condiments { get; set; }
    }
}
