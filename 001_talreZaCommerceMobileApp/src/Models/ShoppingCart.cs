/*
 * Holds cart items, a total kept as text, and a StatusCode that Json.NET writes by name.
 */
using System.Collections.Generic;
using talreZa.Commerce.Mobile.App.Services;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class ShoppingCart
    {
        public List<CartItemModel> ShoppingCartItems { get; set; }
        public string Total { get; set; }
        public StatusCode StatusCode { get; set; }
    }
}
