/*
 * Shows the user's shopping cart as flat rows. LoadShoppingCart fetches the cart for
 * Settings.UserId and turns each cart line into one row per condiment, or a single row when it has
 * none, so rows sharing an ID belong to one line. Deleting calls the service, drops every row of
 * that ID, recomputes the cart total and broadcasts it through MessagingCenter. Tapping a row or a
 * group header rebuilds the line as an Item with its condiments, deletes the line, and only when
 * it is gone sends the Item for re-editing. ReloadCart tells consumers whether a delete was a
 * plain removal or part of that edit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace talreZa.Commerce.Mobile.App.ViewModels
{
	public class ShoppingCartViewModel : BaseViewModel
	{
		#region Fields
		/// <summary>
		/// Can hold several rows for one cart line, one per condiment, all sharing the same ID.
		/// </summary>
		private ObservableCollection<CartItemModel> _cartItems;
		private SfListView _cartListView;
		private Command<ItemTappedEventArgs> _tapCommand;
		private Command<QueryItemSizeEventArgs> _queryItemSizeCommand;
		private string _cartPreviewText = "Review / adjust your order & proceed to checkout";
		/// <summary>
		/// Set true by a plain delete and false by the tap-to-edit path before it deletes.
		/// </summary>
		private bool _reloadCart = true;
		#endregion

		#region Constructor
		public ShoppingCartViewModel()
		{
			DeleteItemCommand = new Command<string>(async (string id) =>
			{
				ReloadCart = true;
				await ExecuteDeleteItemCommand(id);
			});

			TapCommand = new Command<ItemTappedEventArgs>(OnTapped);
			QueryItemSizeCommand = new Command<QueryItemSizeEventArgs>(OnCartItemQueryItemSize);

			CartItems = new ObservableCollection<CartItemModel>();
		}
		#endregion

		#region Properties
		public ObservableCollection<CartItemModel> CartItems {
			get => _cartItems;
			set => SetProperty(ref _cartItems, value);
		}

		public bool ReloadCart
		{
			get => _reloadCart;
			set => SetProperty(ref _reloadCart, value);
		}

		public string CartPreviewText {
			get => _cartPreviewText;
			set => SetProperty(ref _cartPreviewText, value);
		}

		public SfListView CartListView
		{
			get => _cartListView;
			set => SetProperty(ref _cartListView, value);
		}
		#endregion

		public ICommand DeleteItemCommand { get; set; }


		public Command<ItemTappedEventArgs> TapCommand
		{
			get { return _tapCommand; }
			protected set { _tapCommand = value; }
		}

		public Command<QueryItemSizeEventArgs> QueryItemSizeCommand
		{
			get { return _queryItemSizeCommand; }
			protected set { _queryItemSizeCommand = value; }
		}

		public async Task ExecuteDeleteItemCommand(string id)
		{
			IsLoading = true;
			if (CartItems != null)
			{
				if (!string.IsNullOrEmpty(id))
				{
					int cartId = 0;
					// A non-numeric id leaves cartId at 0. The service is still called, and no row
					// is removed unless one has ID 0.
					int.TryParse(id, out cartId);
					var items = CartItems.Where(c => c.ID == cartId).ToList();
					if (items != null)
					{
						ShoppingCartService shoppingCartService = DependencyService.Resolve<ShoppingCartService>();
						int userId = 0;
						int.TryParse(Settings.UserId, out userId);
						try
						{
							var scDelete = await shoppingCartService.DeleteShoppingCart(cartId, userId);
							if (scDelete != null)
							{
								// Local rows are removed only after the service returns a non-null
								// result.
								foreach (var item in items)
								{
									CartItems.Remove(item);
								}
								if (CartItems.Count == 0)
								{
									CartPreviewText = "There are no products in your cart.";
								}
								else
								{
									CartPreviewText = "Review / adjust your order & proceed to checkout";
								}
								List<String> ids = new List<string>();
								var itemTotal = (decimal)0;


								// Counts each distinct ID once as Quantity × (Price + all its
								// rows' condiment prices with '$' trimmed). Unparsable prices
								// count as 0. For example, Quantity 2, Price 5.00 and condiments
								// $1.00 and $0.50 give 2 × 6.50 = 13.00.
								foreach (var item in CartItems)
								{
									if (!ids.Any(x => x == item.ID.ToString()))
									{
										decimal totalCondimentPrice = 0;
										totalCondimentPrice = 0;
										var itemsWithSameId = CartItems.Where(x => x.ID == item.ID).ToList();
										if (itemsWithSameId != null && itemsWithSameId.Count > 0)
										{
											foreach (var sameIdItem in itemsWithSameId)
											{
												if (!String.IsNullOrEmpty(sameIdItem.CondimentName) && !string.IsNullOrEmpty(sameIdItem.CondimentPrice))
												{
													decimal price = 0;
													decimal.TryParse(sameIdItem.CondimentPrice.Trim('$'), out price);

													totalCondimentPrice = totalCondimentPrice + price;
												}
											}
										}
										itemTotal = itemTotal + (item.Quantity * (item.Price + totalCondimentPrice));
										ids.Add(item.ID.ToString());
									}
								}

								MessagingCenter.Send(this, "UpdateItemTotalAfterRemoveItem", itemTotal);
							}
							else
							{
								await Application.Current.MainPage.DisplayAlert("Delete Cart Item", "Failed to removing item from cart", "OK");
							}

						}
						catch (Exception ex)
						{
							await Application.Current.MainPage.DisplayAlert("Delete Cart Item", "Failed to removing item from cart. Exception Occurred", "OK");
						}
					}
				}
			}
			IsLoading = false;
		}

		public async void OnTapped(ItemTappedEventArgs eventArgs)
		{
			CartItemModel cartItem = null;
			// A group header uses the first row of its group. A record tap then overrides this
			// with the tapped row itself.
			if (eventArgs.ItemType == ItemType.GroupHeader)
			{
				var groupedItems = Syncfusion.Data.Extensions.FunctionalExtensions.ToList<CartItemModel>(((Syncfusion.DataSource.Extensions.GroupResult)eventArgs.ItemData).Items);
				if (groupedItems != null)
				{
					cartItem = groupedItems.First();
				}
			}

			if (eventArgs.ItemData is CartItemModel)
			{
				cartItem = eventArgs.ItemData as CartItemModel;
			}

			await UpdateCartItem(cartItem);

		}

		private async Task UpdateCartItem(CartItemModel cartItem)
		{
			if (cartItem == null) return;
			Item item = new Item()
			{
				Id = cartItem.ProductId,
				Description = cartItem.Description,
				Quantity = cartItem.Quantity,
				Price = cartItem.Price,
				Selected = true
			};

			// Condiments are collected only when the tapped row has a condiment name. Every row
			// with the same ID and ProductId becomes one CondimentItem.
			if (!String.IsNullOrEmpty(cartItem.CondimentName))
			{
				List<CartItemModel> condiments = CartItems.Where(x => x.ID == cartItem.ID && x.ProductId == cartItem.ProductId).ToList();
				if (condiments != null && condiments.Count > 0)
				{
					foreach (var condiment in condiments)
					{
						CondimentItem con = new CondimentItem()
						{
							Description = condiment.CondimentName,
							CondimentGroupId = condiment.CondimentGroupId
						};

						item.SelectedCondiment.Add(con);
					}
				}
			}
			// Marks the following delete as part of an edit rather than a plain removal.
			ReloadCart = false;
			await ExecuteDeleteItemCommand(cartItem.ID.ToString());
			// If rows with this ID remain, for example because the delete failed, no edit message
			// is sent.
			if (CartItems.Any(x => x.ID == cartItem.ID)) return;

			MessagingCenter.Send(this, "UpdateCartItem", item);
		}

		public void OnCartItemQueryItemSize(QueryItemSizeEventArgs eventArgs)
		{
			// Record rows with an empty CondimentName are given zero height. Other item types keep
			// their default size.
			if (eventArgs.ItemType == ItemType.Record
				&& (eventArgs.ItemData as CartItemModel).CondimentName == string.Empty)
			{
				eventArgs.ItemSize = 0;
				eventArgs.Handled = true;
			}
		}

		public async Task LoadShoppingCart(bool refresh = false)
		{
			int userId = 0;
			int.TryParse(Settings.UserId, out userId);
			ShoppingCartService shoppingCartService = new ShoppingCartService();

			var shoppingCarts = await shoppingCartService.GetShoppingCart(userId);

			if (CartItems == null)
			{
				CartItems = new ObservableCollection<CartItemModel>();
			}

			// Existing rows are kept, and a row is added only when no matching row exists, so
			// repeated loads do not duplicate rows.
			if (shoppingCarts != null && shoppingCarts.ShoppingCartItems != null)
			{
				if (shoppingCarts.ShoppingCartItems.Count > 0)
				{
					decimal itemTotal = 0;
					foreach (var item in shoppingCarts.ShoppingCartItems)
					{
						if (item.Condiments != null && item.Condiments.Count > 0)
						{
							// itemTotal = Quantity × Price + Quantity × each non-zero condiment
							// price. For example, Quantity 2, Price 4.00 and condiments 0.50 and 0
							// give 8.00 + 1.00 = 9.00, stored on every row of the line.
							var condimentsWithPrice = item.Condiments.Where(x => x.Price != decimal.Zero).ToList();

							decimal totalCondimentPrice = 0;
							foreach (var condi in condimentsWithPrice)
							{
								totalCondimentPrice = totalCondimentPrice + (Convert.ToDecimal(item.Quantity) * condi.Price);
							}

							itemTotal = (Convert.ToDecimal(item.Quantity) * item.Price) + totalCondimentPrice;
							foreach (var cond in item.Condiments)
							{
								// The variable is reused per row as Quantity × this condiment's
								// price, so 2 × 0.50 shows as $1.00. The format adds grouping, so
								// 1234.5 shows as $1,234.50.
								totalCondimentPrice = (Convert.ToDecimal(item.Quantity) * cond.Price);
								var cartItem = new CartItemModel()
								{
									ID = item.ID,
									ProductId = item.ProductId,
									Description = item.Description,
									Price = item.Price,
									Quantity = item.Quantity,
									ItemTotal = itemTotal,
									CondimentGroupId = cond.CondimentGroupId,
									CondimentName = cond.Description,
									CondimentPrice = "$" + cond.Price.ToString("###,##0.00"),
									CondimentTotalPrice = "$" + totalCondimentPrice.ToString("###,##0.00")
								};

								// Each row carries the full condiment list of its line, not only
								// its own condiment.
								foreach (var con in item.Condiments)
								{
									cartItem.Condiments.Add(new CondimentItemModel
									{
										CondimentGroupId = con.CondimentGroupId,
										Description = con.Description,
										CondimentID = con.CondimentID,
										PLUID = con.PLUID,
										Price = con.Price,
										PriceExclTax = con.PriceExclTax,
										PriceInclTax = con.PriceInclTax,
										UID = con.UID
									});
								}

								// The duplicate check matches ProductId plus the condiment
								// description, ignoring case and surrounding whitespace.
								if (!CartItems.Any(x => x.ProductId == item.ProductId && x.CondimentName.ToLower().Trim() == cond.Description.ToLower().Trim()))
								{
									CartItems.Add(cartItem);
								}
							}
						}
						else
						{
							// A line without condiments gets one row with empty condiment fields.
							// That row is deduplicated by ProductId alone, and
							// OnCartItemQueryItemSize gives it zero height.
							if (!CartItems.Any(x => x.ProductId == item.ProductId))
							{
								var cartItem = new CartItemModel()
								{
									ID = item.ID,
									ProductId = item.ProductId,
									Description = item.Description,
									Price = item.Price,
									Quantity = item.Quantity,
									ItemTotal = (Convert.ToDecimal(item.Quantity) * item.Price),
									CondimentGroupId = string.Empty,
									CondimentName = string.Empty,
									CondimentPrice = string.Empty
								};
								CartItems.Add(cartItem);
							}
						}
					}
				}
			}
		}
	}
}
