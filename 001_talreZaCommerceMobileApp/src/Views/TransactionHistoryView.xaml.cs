/*
 * Code-behind for the transaction history view. It styles the data grid's alternating rows and, on
 * platforms other than UWP, asks the device service to lock landscape. Loading the data is left to
 * the bound view model.
 */
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talreZa.Commerce.Mobile.App.ViewModels;
using Xamarin.Essentials;
using Syncfusion.SfDataGrid.XForms;
using talreZa.Commerce.Mobile.App.Services;
using Device = Xamarin.Forms.Device;
using Plugin.Settings;
using talreZa.Commerce.Mobile.App.Models;

namespace talreZa.Commerce.Mobile.App.Views
{
    /// <summary>
    /// Transaction history screen
    /// </summary>
    public partial class TransactionHistoryView : ContentView
    {
        #region Variables
        const int _smallWidthResolution = 829;
        const int _smallHeightResolution = 1793;
        const int _mediumWidthResolution = 1440;
        const int _mediumHeightResolution = 2688;
        #endregion

        #region Public Properties

        /// <summary>
        /// It Gets and Sets Order Histories
        /// </summary>
        public List<TransactionModel> OrderHistories { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionHistoryView" /> class.
        /// </summary>
        public TransactionHistoryView()
        {

            InitializeComponent();
            // The alternating row colour is applied here and applied again when the grid reports
            // it has loaded.
            dataGrid.GridStyle.AlternatingRowColor = Color.FromHex("#E3E4F4");
            dataGrid.GridLoaded += DataGrid_GridLoaded;

            if (Device.RuntimePlatform != Device.UWP)
            {
                // Called from the constructor, so the lock request is made each time this view is
                // created.
                DependencyService.Get<IDviceSpecificMethodService>().LockLandscape(true);
            }
        }

        private void DataGrid_GridLoaded(object sender, GridLoadedEventArgs e)
        {
            dataGrid.GridStyle.AlternatingRowColor = Color.FromHex("#E3E4F4");
        }
        #endregion

        #region Methods

        #region public
        public async Task LoadTransactions()
        {
            // BindingContext must be a TransactionHistoryViewModel; any other type makes this cast
            // throw InvalidCastException.
            await ((TransactionHistoryViewModel)this.BindingContext).LoadTransactionHistory();
        }
        #endregion
        #endregion
    }
}
