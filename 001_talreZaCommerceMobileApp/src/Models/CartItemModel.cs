/*
 * One cart line: product, quantity, price and total, plus condiment details, with condiment prices
 * kept as strings.
 */
using System.Collections.Generic;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class CartItemModel
    {
        public int ID { get; set; }
        public string ProductId { get; set; }
        public int CustomerId { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public decimal ItemTotal { get; set; }
        public string CondimentGroupId { get; set; }
        public string CondimentName { get; set; }
        public string CondimentPrice { get; set; }
        public string CondimentTotalPrice { get; set; }
        /// <summary>
        /// Starts as an empty list, so condiments can be added without a null check.
        /// </summary>
        public List<CondimentItemModel> Condiments { get; set; } = new List<CondimentItemModel>();
    }
}
