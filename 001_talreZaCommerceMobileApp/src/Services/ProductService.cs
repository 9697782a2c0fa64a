/*
 * Catalog lookups through a lazily created shared instance: categories, the special for a date,
 * and product details. Each is a single BaseService GET that uses the user and category ids from
 * Settings where needed.
 */
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;


namespace talreZa.Commerce.Mobile.App.Services
{
    public class ProductService : BaseService
    {
        private static ProductService _instance;
        private ProductService()
        {

        }

        public static ProductService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ProductService();
                return _instance;
            }
        }

        public async Task<List<Category>> GetCategories()
        {
            return await GetListFromService<Category>($"/Plugins/Xpress/GetCategories?id={Settings.DefaultCategory}&customerId={Settings.UserId}");
        }

        public async Task<Topic> GetSpecial(DateTime date)
        {
            Topic retVal = null;
            Topic special = null;

            try
            {
                // The date is sent as its Ticks count. Only the first Topic in the reply is
                // returned, and a missing reply or any exception gives null.
                var result = await GetSingleFromService<Topic>($"/Plugins/Xpress/GetProductSpecial?date={date.Ticks.ToString()}");

                if (result != null && result.Data != null)
                {
                    special = result.Data.FirstOrDefault();
                }

                if (special != null)
                {
                    retVal = special;
                }
            }
            catch (Exception exc)
            {
            }

            return retVal;
        }

        public async Task<List<Product>> GetProductDetail(int id, int storeId = 0)
        {
            List<Product> retVal = null;

            // storeId is not sent. A null from GetListFromService means the request failed, while
            // an empty list means no product matched.
            var products = await GetListFromService<Product>($"/Plugins/Xpress/GetProductDetail?id={id}&customerId={Settings.UserId}");
            if (products != null)
            {
                retVal = products;
            }

            return retVal;
        }
    }
}
