/*
 * A catalog item with price, image, quantity, selection flag and condiment choices.
 */
using System.Collections.Generic;
using talreZa.Commerce.Mobile.App.Common;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public string PriceCaption { get; set; }
        public string ImageUrl { get; set; }
        public int Quantity { get; set; }
        public bool Selected { get; set; }
        /// <summary>
        /// Both collections start empty; SelectedCondiment supports bulk updates that raise one
        /// Reset.
        /// </summary>
        public List<CondimentGroup> CondimentGroups { get; set; } = new List<CondimentGroup>();
        public ObservableRangeCollection<CondimentItem> SelectedCondiment { get; set; } = new ObservableRangeCollection<CondimentItem>();
    }
}
