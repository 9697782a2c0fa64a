/*
 * Row models for the catalog list. A CategoryViewModel is either one product of a category or a
 * category with its product fields left unset; ProductViewModel holds just an id, a name and a
 * price.
 */
using System.Collections.ObjectModel;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class CategoryViewModel
    {
        public CategoryViewModel()
        {
            // Starts empty, so it is never null on a new row.
            SubCategories = new ObservableCollection<CategoryViewModel>();
        }

        public int CategoryId { get; set; }
        public string CategoryName { get; set; }

        public ObservableCollection<CategoryViewModel> SubCategories { get; set; }

        public int ProductId { get; set; }

        public string ProductName { get; set; }

        public string Price { get; set; }
    }

    public class ProductViewModel
    {
        public int Id { get; set; }

        public string ProductName { get; set; }
        public string Price { get; set; }
    }
}
