namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public enum OrderViewState
    {
        CatalogView,
        OrderView,
        OrderViewSelected,
        UpdateCartItem,
        /// <summary>
        /// Names the screen or step that the ordering flow is showing.
        /// </summary>
        CartView,
        CheckoutView,
        CheckoutViewOnCancelPayment,
        CheckoutViewOnPendingOrder,
        PaymentView
    }
}
