/*
 * Code-behind handlers for a product detail view whose binding context is a ProductOrderViewModel.
 * Quantity comes from either a picker or a numeric up-down control, and both paths store it on the
 * selected item. On the main thread they then compute quantity times (item price plus the positive
 * condiment prices) and send the result on the "UpdateItemTotal" message. Focusing the entry opens
 * the picker, and OK or Cancel closes it. InitializeGroupDescriptor groups the condiments list and
 * adds its descriptor at most once.
 */
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.ViewModels;
using System;
using System.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfNumericUpDown.XForms;

namespace talreZa.Commerce.Mobile.App.Views
{
    /// <summary>
    /// Item Details Class
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductView : ContentView
    {
        #region Events
        /// <summary>
        /// Occurs when Ok button is clicked in the Quantity list
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Syncfusion.SfPicker.XForms.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void QuantityList_OkButtonClicked(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            if (this.BindingContext != null)
            {
                //Updates the quantity text
                var quantity = 0;
                // If parsing fails, quantity stays 0, so the item quantity and the sent total both
                // become 0.
                int.TryParse(e.NewValue.ToString(), out quantity);
                (this.BindingContext as ProductOrderViewModel).Quantity = quantity;
                // This work is queued rather than awaited, so IsQuantityVisible below may be
                // cleared before the total message goes out.
                Device.InvokeOnMainThreadAsync(()=> {
                    (this.BindingContext as ProductOrderViewModel).SelectedItem.Quantity = quantity;
                    var itemPrice = (this.BindingContext as ProductOrderViewModel).SelectedItem.Price;
                    var condimentPrice = (decimal)0;
                    if ((this.BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment != null && (this.BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment.Count > 0)
                    {
                        foreach (var condiment in (this.BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment)
                        {
                            // Only condiments priced above zero are added. For example, condiment
                            // prices 1.50, 0 and 0.50 give 2.00, and with an item price of 5.00
                            // and quantity 2 the total is 2 * 7.00 = 14.00.
                            if (condiment.Price > 0)
                            {
                                condimentPrice += condiment.Price;
                            }
                        }
                    }
                    var totalPrice = quantity * (itemPrice + condimentPrice);

                    // The view model is the message sender, so subscribers must register for
                    // ProductOrderViewModel with a decimal argument under this message name.
                    Xamarin.Forms.MessagingCenter.Send<ProductOrderViewModel, decimal>(this.BindingContext as ProductOrderViewModel, "UpdateItemTotal", totalPrice);                    
                });
                (this.BindingContext as ProductOrderViewModel).IsQuantityVisible = false;
            }
        }

        #endregion

        public void InitializeGroupDescriptor()
        {
            // The Any check keeps repeated calls from stacking duplicate descriptors on the same
            // data source.
            if (condiments.DataSource.GroupDescriptors.Any(x => x.PropertyName == "CondimentGroupID") == false)
            {
                //Assign GroupDescriptor with property name and key selector.
                condiments.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor
                {
                    PropertyName = "CondimentGroupID",
                    KeySelector = (object obj) =>
                    {
                        // Items are grouped by their Description text, even though the
                        // descriptor's PropertyName is "CondimentGroupID".
                        var item = (obj as CondimentGroupViewModel);
                        return item.Description;
                    },
                });
            }
        }

        private void quantity_ValueChanged(object sender, ValueEventArgs e)
        {
            try
            {
                // A value below the minimum is snapped back to the minimum, and no total is
                // computed for the rejected value. If either value cannot be converted to double,
                // the catch also resets it to the minimum.
                if (Convert.ToDouble(quantity.Value) < Convert.ToDouble(quantity.Minimum))
                {
                    quantity.Value = quantity.Minimum;
                    return;
                }
            }
            catch
            {
                quantity.Value = quantity.Minimum;
                return;
            }
            Device.InvokeOnMainThreadAsync(() =>
            {
                // This local int shadows the quantity control inside the lambda. Its total
                // calculation matches the picker path.
                int quantity = 0;
                int.TryParse(e.Value.ToString(), out quantity);
                (this.BindingContext as ProductOrderViewModel).SelectedItem.Quantity = quantity;

                var itemPrice = (this.BindingContext as ProductOrderViewModel).SelectedItem.Price;
                var condimentPrice = (decimal)0;
                if ((this.BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment != null && (this.BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment.Count > 0)
                {
                    foreach (var condiment in (this.BindingContext as ProductOrderViewModel).SelectedItem.SelectedCondiment)
                    {
                        if (condiment.Price > 0)
                        {
                            condimentPrice += condiment.Price;
                        }
                    }
                }
                var totalPrice = quantity * (itemPrice + condimentPrice);

                Xamarin.Forms.MessagingCenter.Send<ProductOrderViewModel, decimal>(this.BindingContext as ProductOrderViewModel, "UpdateItemTotal", totalPrice);
            });
        }
        /// <summary>
        /// Unfocusing keeps the keyboard from opening, and the picker is shown in its place for
        /// choosing a quantity.
        /// </summary>
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Unfocus();
            (this.BindingContext as ProductOrderViewModel).IsQuantityVisible = true;
        }

        /// <summary>
        /// Cancel only hides the picker and leaves the quantity and total as they were.
        /// </summary>
        private void QuantityList_CancelButtonClicked(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            (this.BindingContext as ProductOrderViewModel).IsQuantityVisible = false;
        }

        private void productDetail_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
        }

        private void productDetail_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
        }

    }
   

}
