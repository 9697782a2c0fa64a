/*
 * Holds one condiment option of a product as bindable state: its group, its identifiers and
 * description, its price and caption, whether it is chargeable, whether its group allows several
 * picks, and whether it is currently selected. Every setter goes through the base class
 * SetProperty, and nothing in the class ties one property to another, so callers must keep Price,
 * PriceCaption and IsChargeable consistent themselves.
 */
namespace talreZa.Commerce.Mobile.App.ViewModels
{
    public class CondimentGroupViewModel : BaseViewModel
    {
        #region Fields

        private int _condimentGroupId;
        private int _productId;
        private bool _isMultiple;

        /// <summary>
        /// Strings start empty rather than null, so bindings show blank text until a caller fills
        /// them. Numbers start at zero and flags at false.
        /// </summary>
        private string _description = string.Empty;
        private string _uid = string.Empty;
        private string _condimentId = string.Empty;
        private string _condimentDescription = string.Empty;
        private string _pluId = string.Empty;
        private decimal _price;

        private string _priceCaption = string.Empty;
        private bool _isChargeable;
        private bool _selected;
        #endregion

        #region Constructors

        public CondimentGroupViewModel()
        {

        }
        #endregion

        #region Properties
        public int CondimentGroupID
        {
            get => _condimentGroupId;
            set => SetProperty(ref _condimentGroupId, value);
        }

        public int ProductId
        {
            get => _productId;
            set => SetProperty(ref _productId, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public bool IsMultiple
        {
            get => _isMultiple;
            set => SetProperty(ref _isMultiple, value);
        }

        public string UID
        {
            get => _uid;
            set => SetProperty(ref _uid, value);
        }

        public string CondimentId
        {
            get => _condimentId;
            set => SetProperty(ref _condimentId, value);
        }

        public string CondimentDescription
        {
            get => _condimentDescription;
            set => SetProperty(ref _condimentDescription, value);
        }

        public string PLUId
        {
            get => _pluId;
            set => SetProperty(ref _pluId, value);
        }

        public decimal Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }

        public string PriceCaption {
            get => _priceCaption;
            set => SetProperty(ref _priceCaption, value);
        }

        public bool IsChargeable 
        {
            get => _isChargeable;
            set => SetProperty(ref _isChargeable, value);
        }

        /// <summary>
        /// Stored independently of IsMultiple. Nothing here clears the other options in a group
        /// when this one is selected, so whoever sets it has to apply any single-choice rule.
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
        #endregion Properties
    }
}
