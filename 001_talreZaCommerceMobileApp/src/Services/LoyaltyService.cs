/*
 * Loyalty, authentication and order-history calls, reached through a lazily created shared
 * instance. Each method builds a request path or body, calls one BaseService helper, and reduces
 * the returned envelope to a model, a ResultStatus or a bool. On failure the methods differ:
 * CustomerLogin throws on an Error status, GetOrderHistories yields null on transport failure,
 * ForceLogout swallows exceptions, and the rest hand back a ResultStatus, null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using talreZa.Commerce.Mobile.App.Services;


namespace talreZa.Commerce.Mobile.App.Services
{
    public class LoyaltyService : BaseService
    {
        private static LoyaltyService _instance;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static LoyaltyService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LoyaltyService();
                return _instance;
            }
        }

        public async Task<UniqueUser> CustomerLogin(UniqueUser user)
        {
            var result = new UniqueUser();

            try
            {
                // The server receives the user wrapped together with the app version, not the bare
                // user object.
                var login = new
                {
                    UniqueUser = user,
                    AppVersion = Config.AppVersion
                };

                if (user != null)
                {
                    SingleDataResult<UniqueUser> res = await PostServiceSingleResult<UniqueUser, dynamic>("/Plugins/Loyalty/GetLoginUserDetails", login);

                    // Data takes precedence over status. Only when Data is absent and the status
                    // is Error does the server message surface as an exception. Otherwise an empty
                    // UniqueUser is returned, which also happens when user is null.
                    if (res != null && res.Data != null)
                    {
                        result = res.Data;
                    }
                    else if (res != null && res.ResultStatus.StatusCode == StatusCode.Error)
                    {
                        throw new Exception(res.ResultStatus.Message);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }

            return result;
        }

        public async Task<ResultStatus> UserRegister(UniqueUser user)
        {
            ResultStatus retVal = null;

            if (user != null)
            {
                var result = await PostServiceSingleResult<dynamic, UniqueUser>("/Plugins/Loyalty/Registration", user);

                if (result != null)
                {
                    retVal = result.ResultStatus;
                }
            }

            return retVal;
        }
      
        public async Task<LoyaltyPoint> GetLoyaltyPointAsync(string customerId, string deviceId)
        {
            LoyaltyPoint retVal = null;

            var result = await GetServiceSingleResult<LoyaltyPoint>($"/Plugins/Loyalty/GetCustomerLoyaltySummaryByCustomerUID?customerId={customerId}&deviceId={deviceId}&appVersion={Config.AppVersion}");

            if (result != null)
            {
                // The branch depends on the envelope's HttpStatusCode, which comes from the JSON
                // body or from the forced-logout branch of GetServiceSingleResult. Any other
                // value, including 0 after a failed call, returns null.
                if (result.HttpStatusCode == System.Net.HttpStatusCode.OK)
                {
                    retVal = result.Data;
                }
                else if (result.HttpStatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    // Placeholder telling the caller the session was ended on the server.
                    retVal = new LoyaltyPoint()
                    {
                        CustomerID = customerId,
                        HasLoggedOut = true
                    };
                }
            }

            return retVal;
           
        }

        public async Task<ResultStatus> LoginAuthentication(UniqueUser user)
        {
            ResultStatus retVal = null;

            if (user != null)
            {
                var result = await PostServiceSingleResult<dynamic, UniqueUser>("/Plugins/Loyalty/LoginAuthentication", user);

                retVal = result.ResultStatus;
            }

            return retVal;
        }

        public async Task<bool> ForgotPIN(UniqueUser user)
        {
            bool retval = false;

            if (user != null)
            {
                var response = await PostServiceSingleResult<dynamic, UniqueUser>("/Plugins/Loyalty/ForgotPIN", user);

                // True only when the server explicitly reports Success.
                retval = ((response.ResultStatus != null) && (response.ResultStatus.StatusCode == StatusCode.Success));
            }

            return retval;
        }

        public async Task<List<ServerTransactionModel>> GetOrderHistories(string customerId, string startDateValue, string endDateValue, string orderView)
        {
            // Only customerId is sent; the date-range and view arguments do not reach the request.
            // Returns null on transport failure and an empty list when no data came back.
            return await GetListFromService<ServerTransactionModel>($"/Plugins/Xpress/GetTransaction?customerId={customerId}");
        }

        public async Task<bool> SendReceipt(string orderId, string email)
        {
            bool success = false;

            if (!string.IsNullOrEmpty(orderId) && !string.IsNullOrEmpty(email))
            {
                var receiptRequest = new SendReceiptRequest()
                {
                    OrderId = orderId,
                    Email = email
                };

                var result = await PostService<bool, SendReceiptRequest>($"/Plugins/Xpress/SendReceipt", receiptRequest);

                if (result.Data != null)
                {
                    // The reply's Data is a list of bool whose first element is the outcome; an
                    // empty list gives false.
                    success = result.Data.FirstOrDefault();
                }
            }

            return success;
        }

        public async Task<bool> ForceLogout(int customerId)
        {
            bool result = false;

            try
            {
                // A non-positive id skips the call and returns false. Any exception also yields
                // false.
                if (customerId > 0)
                {
                    var res = await GetServiceSingleResult<bool>($"/Plugins/Loyalty/ForceLogout?customerId={customerId}");

                    if(res != null)
                    {
                        result = res.Data;
                    }
                }                
            }
            catch(Exception ex)
            {
            }

            return result;
        }
    }
}
