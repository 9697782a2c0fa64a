/*
 * Shows catalog categories in a Syncfusion list view, grouped by category name, with at most one
 * group kept expanded by the code. The constructor adds the grouping after the XAML loads.
 * LoadCatalog must be called separately: it loads the bound CatalogViewModel, binds its Categories
 * and subscribes the expand handler, which collapses every other group.
 */
using talreZa.Commerce.Mobile.App.ViewModels;
using Syncfusion.DataSource.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using talreZa.Commerce.Mobile.App.Models;

namespace talreZa.Commerce.Mobile.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CatalogView : ContentView
    {
        public CatalogView()
        {
            InitializeComponent();
            // Needs InitializeComponent first, because the catalog element is created there.
            InitializeGroupDescriptor();
        }

        GroupResult _expandedGroup;

        public void InitializeGroupDescriptor()
        {
            // The check stops a repeated call from adding a second CategoryName descriptor.
            if (!this.catalog.DataSource.GroupDescriptors.Any(x => x.PropertyName == "CategoryName"))
            {
                this.catalog.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
                {
                    PropertyName = "CategoryName",
                    KeySelector = (object obj) =>
                    {
                        // Items must be CategoryViewModel; otherwise the cast gives null and
                        // reading CategoryName throws.
                        var category = ((obj as CategoryViewModel).CategoryName);
                        return category;
                    }
                });
            }
        }

        public async Task LoadCatalog()
        {
            // With the setting off, nothing is loaded and expanding stays unhandled.
            if (Settings.EnableXpressOrdering)
            {
                // BindingContext must be a CatalogViewModel, or this cast throws.
                await ((CatalogViewModel)BindingContext).LoadCatalog();
                catalog.ItemsSource = ((CatalogViewModel)BindingContext).Categories;
                catalog.GroupExpanding += Catalog_GroupExpanding;
            }
        }

        void Catalog_GroupExpanding(object sender, Syncfusion.ListView.XForms.GroupExpandCollapseChangingEventArgs e)
        {
            if (e.Groups.Count > 0)
            {
                GroupResult currentExpandedGroup = e.Groups[0];
                // Example: with "A" stored, expanding "B" collapses "A", stores "B" and expands
                // it; expanding "A" again does nothing.
                if (_expandedGroup == null || currentExpandedGroup.Key != _expandedGroup.Key)
                {
                    var groups = catalog.DataSource.Groups;

                    foreach (var g in groups)
                    {
                        if (currentExpandedGroup.Key != g.Key)
                        {
                            catalog.CollapseGroup(g);
                        }
                    }

                    _expandedGroup = currentExpandedGroup;
                    catalog.ExpandGroup(_expandedGroup);
                }
            }
        }
    }
}
