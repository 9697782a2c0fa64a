/*
 * A named category with its products; Products has no initializer and may be null.
 */
using System.Collections.Generic;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class Category
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public List<Product> Products { get; set; }
    }
}
