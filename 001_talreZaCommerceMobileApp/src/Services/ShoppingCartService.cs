/*
 * Wraps the Xpress plugin endpoints for the shopping cart, checkout and orders. Each method builds
 * an anonymous request object, usually with the customer id and often with
 * Common.Config.AppVersion. It sends the request through the BaseService helpers and unwraps the
 * returned DataResult, mostly to its first element. Several methods turn a Forbidden result status
 * into a placeholder object whose StatusCode is Forbidden, so callers can tell a refusal from a
 * null result that means no data. ProceedOrder, ProceedIncompleteOrder and CancelOrder return the
 * raw DataResult instead.
 */
using talreZa.Commerce.Mobile.App.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace talreZa.Commerce.Mobile.App.Services
{
    public class ShoppingCartService : BaseService
    {
        /// <summary>
        /// Returns null for a null item without calling the server.
        /// </summary>
        public async Task<ShoppingCart> AddProductToCart(CartItemModel cartItem)
        {
            ShoppingCart result = null;
            if (cartItem != null)
            {
                var req = new
                {
                    productId = cartItem.ProductId,
                    itemQuantity = cartItem.Quantity,
                    customerId = cartItem.CustomerId,
                    condiments = cartItem.Condiments,
                    appVersion = Common.Config.AppVersion
                };


                var response = await PostService<ShoppingCart, object>("/Plugins/Xpress/AddToCart", req);
                if (response != null)
                {
                    // Forbidden is checked first, but a non-empty Data list overwrites the
                    // placeholder, so returned cart data wins when both are present.
                    if (response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Forbidden)
                    {
                        result = new ShoppingCart() { StatusCode = StatusCode.Forbidden };
                    }
                    if (response.Data != null && response.Data.Count > 0)
                    {
                        result = response.Data[0];
                    }


                }
            }
            return result;
        }


        /// <summary>
        /// Unlike AddProductToCart, this request omits the app version and maps no Forbidden
        /// status; any response without data gives null.
        /// </summary>
        public async Task<ShoppingCart> UpdateShoppingCart(CartItemModel cartItem)
        {
            ShoppingCart result = null;
            if (cartItem != null)
            {
                var req = new
                {
                    productId = cartItem.ProductId,
                    itemQuantity = cartItem.Quantity,
                    customerId = cartItem.CustomerId,
                    condiments = cartItem.Condiments
                };


                var response = await PostService<ShoppingCart, object>("/Plugins/Xpress/UpdateShoppingCart", req);
                if (response != null && response.Data != null && response.Data.Count > 0)
                {
                    result = response.Data[0];
                }
            }

            return result;
        }

        public async Task<ShoppingCart> GetShoppingCart(int customerId)
        {
            ShoppingCart result = null;

            // The customer id and app version travel as query parameters of a GET request.
            var response = await GetSingleFromService<ShoppingCart>("/Plugins/Xpress/GetShoppingCart?customerId=" + customerId.ToString() + "&appVersion=" + Common.Config.AppVersion);
            if (response != null)
            {
                // Here Forbidden takes precedence, so the placeholder is returned even if Data
                // holds a cart.
                if (response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Forbidden)
                {
                    result = new ShoppingCart() { StatusCode = StatusCode.Forbidden };
                }
                else if (response.Data != null)
                {
                    result = response.Data.FirstOrDefault();
                }
            }


            return result;
        }

        //proceed to create pending order
        public async Task<DataResult<Order>> ProceedOrder(int customerId, ShippingOption shippingOption, bool isNewRecurring = true)
        {
            // isNewRecurring defaults to true. The whole DataResult is returned, so callers can
            // read both the order and its status.
            var req = new
            {
                customerId = customerId,
                shipOption = shippingOption,
                isNewRecurring = isNewRecurring,
                appVersion = Common.Config.AppVersion
            };

            return await PostService<Order, object>("/Plugins/Xpress/PlaceOrder", req);

        }

        //resume the place order process
        public async Task<DataResult<bool>> ProceedIncompleteOrder(Guid orderGuid, ShippingOption pickupOption, int customerId)
        {
            // The pickup option is sent under the field name shippingOption.
            var req = new
            {
                orderGuid = orderGuid,
                shippingOption = pickupOption,
                customerId = customerId,
                appVersion = Common.Config.AppVersion
            };


            return await PostService<bool, object>("/Plugins/Xpress/ProcessIncompleteOrder", req);
        }

        //Check for incomple orders
        public async Task<List<Order>> GetIncompleteOrders(int customerId)
        {
            List<Order> result = null;
            DataResult<Order> response = await GetSingleFromService<Order>("/Plugins/Xpress/GetIncompleteOrder?customerId=" + customerId.ToString() + "&appVersion=" + Common.Config.AppVersion);
            if (response != null)
            {
                // A Forbidden status becomes a one-element list holding an Order that carries only
                // the status code, so callers must check that element before treating the list as
                // orders. Null means there was no response or no data.
                if (response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Forbidden)
                {
                    result = new List<Order>();
                    result.Add(new Order() { StatusCode = response.ResultStatus.StatusCode });
                }
                else if (response.Data != null)
                {
                    result = response.Data;
                }
            }
            return result;
        }

        //cancel any incomple orders
        public async Task<DataResult<Order>> CancelOrder(int customerId, Guid orderGuid)
        {
            // The cancel request identifies the order by its guid together with the customer, and
            // the DataResult is passed through unchanged.
            var req = new
            {
                customerId = customerId,
                orderGuid = orderGuid,
                appVersion = Common.Config.AppVersion
            };

            return await PostService<Order, object>("/Plugins/Xpress/CancelOrder", req);
        }


        //retrieve recurring order list
        public async Task<List<Order>> GetRecurringOrders(int customerId)
        {
            List<Order> result = null;
            // This request carries no app version, and no Forbidden mapping is applied; the full
            // list or null is returned.
            DataResult<Order> response = await GetSingleFromService<Order>("/Plugins/Xpress/GetRecurringOrders?customerId=" + customerId.ToString());
            if (response != null && response.Data != null)
            {
                result = response.Data;
            }
            return result;
        }

        //retrieve recurring order detail
        public async Task<Order> GetRecurringOrderDetail(Guid orderGuid)
        {
            Order result = null;
            // The order is looked up by guid alone; an empty list or a missing response yields
            // null.
            DataResult<Order> response = await GetSingleFromService<Order>("/Plugins/Xpress/GetRecurringOrderDetail?orderGuid=" + orderGuid.ToString());
            if (response != null && response.Data != null)
            {
                result = response.Data.FirstOrDefault();
            }
            return result;
        }

        //remove from shopping cart
        public async Task<ShoppingCart> DeleteShoppingCart(int cartItemId, int customerId)
        {
            ShoppingCart result = null;

            // Removal is a GET with the item id, customer id and app version in the query; the
            // result is the first returned cart, or null.
            var response = await GetSingleFromService<ShoppingCart>("/Plugins/Xpress/DeleteItem?cartItemId=" + cartItemId.ToString() + "&customerId=" + customerId.ToString() + "&appVersion=" + Common.Config.AppVersion);
            if (response != null && response.Data != null)
            {
                result = response.Data.FirstOrDefault();
            }

            return result;
        }

        public async Task<Checkout> Checkout(int customerId)
        {
            Checkout result = null;
            var req = new
            {
                customerId = customerId,
                appVersion = Common.Config.AppVersion
            };

            DataResult<Checkout> response = await PostService<Checkout, object>("/Plugins/Xpress/Checkout", req);
            // Forbidden is checked before data, as in GetShoppingCart, so a refusal always yields
            // the placeholder Checkout.
            if (response != null && response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Forbidden)
            {
                result = new Checkout() { StatusCode = StatusCode.Forbidden };
            }
            else if (response != null && response.Data != null)
            {

                result = response.Data.FirstOrDefault();
            }

            return result;
        }
    }
}
