/*
 * Wraps HTTP calls to the commerce API. Each protected helper builds its own HttpClient and takes
 * its base address from the shared App.BaseAPIServiceUrl, which is first overwritten from Settings
 * when that setting is non-empty. It then sends a GET or POST and deserializes the JSON body into
 * a DataResult or SingleDataResult envelope. Non-success status codes, and bodies that are empty
 * or look like an HTML error page, leave the newly constructed envelope as it was. Exceptions
 * become an Error ResultStatus rather than propagating, except in GetListFromService, which
 * returns null; the POST helpers also show an alert for HttpRequestException.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;
using talreZa.Commerce.Mobile.App.Common;
using talreZa.Commerce.Mobile.App.Models;
using Xamarin.Essentials;
using static talreZa.Commerce.Mobile.App.Models.Order;
using Xamarin.Forms;
using System.Collections.Generic;

namespace talreZa.Commerce.Mobile.App.Services
{
    /// <summary>
    /// Holds no state of its own, so each helper depends only on its arguments and the shared URL
    /// settings.
    /// </summary>
    public class BaseService : IDisposable
    {
        /// <summary>
        /// Data is a list even when one item is expected; ProductService.GetSpecial reads only its
        /// first element.
        /// </summary>
        protected async Task<DataResult<T>> GetSingleFromService<T>(string serviceUri)
        {
            var dataResult = new DataResult<T>();

            // A new client is created for each call and disposed when this block ends, so no
            // headers or base address carry over between requests.
            using (var client = new HttpClient())
            {
                try
                {
                    // Copying the stored setting into App before every call lets a changed setting
                    // take effect on the next request; an empty setting keeps whatever App already
                    // holds.
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }
                        
                    // A null or non-absolute base URL makes the Uri constructor throw, and the
                    // general catch records that as an Error status.
                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);
                    using var response = await client.GetAsync(serviceUri);

                    // A non-success response is not marked as an error. The default envelope comes
                    // back with an empty Data list and a default ResultStatus, the same as an
                    // empty reply.
                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;

                        // The envelope is replaced only for a non-empty body that ValidateError
                        // accepts. JSON that does not parse or does not fit the type throws and
                        // lands in the general catch.
                        if (result != "" && ValidateError(result))
                        {
                            // Deserialization replaces the whole object. HttpStatusCode and Count
                            // therefore hold whatever the JSON supplies (0 if absent), not the
                            // real response status.
                            dataResult = JsonConvert.DeserializeObject<DataResult<T>>(result);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                catch (TaskCanceledException e)
                {
                    // Raised when the request is cancelled, which includes the HttpClient timeout.
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                catch (Exception e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                finally
                {
                }
            }

            return dataResult;
        }

        /// <summary>
        /// Unwraps the envelope to its Data list. Any exception returns null, while a call that
        /// succeeds without usable data returns an empty list, so callers can tell a failed request
        /// from an empty result.
        /// </summary>
        protected async Task<List<T>> GetListFromService<T>(string serviceUri)
        {
            var dataResult = new DataResult<T>();
            var list = new List<T>();

            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }
                        
                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);
                    using var response = await client.GetAsync(serviceUri);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;

                        if (result != "" && ValidateError(result))
                        {
                            dataResult = JsonConvert.DeserializeObject<DataResult<T>>(result);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    return null;
                }
                catch (TaskCanceledException e)
                {
                    return null;
                }
                catch (Exception e)
                {
                    return null;
                }
                finally
                {
                }
            }

            // Guards against a null envelope, such as a body that is the JSON literal null, and
            // against an explicit null Data field.
            if (dataResult?.Data != null)
                list = dataResult.Data;

            return list;
        }

        /// <summary>
        /// Serializes data as a UTF-8 application/json body; LoyaltyService.SendReceipt posts
        /// through this overload.
        /// </summary>
        protected async Task<DataResult<T>> PostService<T, U>(string serviceUri, U data)
        {
            var dataResult = new DataResult<T>();

            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }
                        
                    var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);
                    using var response = await client.PostAsync(serviceUri, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;
                        if (result != "" && ValidateError(result))
                        {
                            dataResult = JsonConvert.DeserializeObject<DataResult<T>>(result);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                    // The Error status is already set before this alert. Because the alert is
                    // awaited, the method completes only after the user dismisses it.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Server call", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
                catch (TaskCanceledException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                catch (Exception e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                finally
                { }
            }

            return dataResult;
        }

        /// <summary>
        /// Sends the dictionary as an application/x-www-form-urlencoded form body. Response
        /// handling and failures work as in the JSON overload.
        /// </summary>
        protected async Task<DataResult<T>> PostService<T>(string serviceUri, IDictionary<string, string> data)
        {
            var dataResult = new DataResult<T>();

            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;

                    var content = new FormUrlEncodedContent(data);
                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);                    
                    using var response = await client.PostAsync(serviceUri, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;
                        if (result != "" && ValidateError(result))
                        {
                            dataResult = JsonConvert.DeserializeObject<DataResult<T>>(result);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Server call", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
                catch (TaskCanceledException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                catch (Exception e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                finally
                { }
            }

            return dataResult;
        }

        /// <summary>
        /// Sends the same string twice: appended to the URI as a query string, and as the body with
        /// StringContent's default text/plain type. Example: serviceUri "/a" with data "x=1" posts
        /// to "/a?x=1" with body "x=1".
        /// </summary>
        protected async Task<DataResult<T>> PostService<T>(string serviceUri, string data)
        {
            var dataResult = new DataResult<T>();

            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;

                    var content = new StringContent(data);
                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);
                    using var response = await client.PostAsync(string.Format("{0}?{1}", serviceUri, data), content);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;
                        if (result != "" && ValidateError(result))
                        {
                            dataResult = JsonConvert.DeserializeObject<DataResult<T>>(result);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Server call", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
                catch (TaskCanceledException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                catch (Exception e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                finally
                { }
            }

            return dataResult;
        }

        /// <summary>
        /// Like the JSON PostService, but the envelope's Data is a single T instead of a list.
        /// </summary>
        protected async Task<SingleDataResult<T>> PostServiceSingleResult<T, U>(string serviceUri, U data)
        {
            var dataResult = new SingleDataResult<T>();

            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }
                        
                    var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);
                    using var response = await client.PostAsync(serviceUri, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;
                        if (result != "" && ValidateError(result))
                        {
                            // Parsing to object first unwraps a double-encoded reply: a body that
                            // is a JSON string literal holding JSON text becomes that inner text,
                            // which is then deserialized. An ordinary JSON object is re-serialized
                            // by ToString and parses to the same values.
                            var dynamicObj = JsonConvert.DeserializeObject<object>(result);
                            // A null parse result, from a body of JSON null, falls back to
                            // deserializing the raw text.
                            if (dynamicObj != null)
                                dataResult = JsonConvert.DeserializeObject<SingleDataResult<T>>(dynamicObj.ToString());
                            else
                                dataResult = JsonConvert.DeserializeObject<SingleDataResult<T>>(result);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Single Result Server call", "You have internet outage issue, please try again later or fix the connection problem", "OK");
                }
                catch (TaskCanceledException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                catch (Exception e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                finally
                { }
            }

            return dataResult;
        }

        /// <summary>
        /// GET counterpart of PostServiceSingleResult that also detects a forced-logout reply.
        /// Connection failures here show no alert.
        /// </summary>
        protected async Task<SingleDataResult<T>> GetServiceSingleResult<T>(string serviceUri)
        {
            var dataResult = new SingleDataResult<T>();

            using (var client = new HttpClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(Settings.BaseAPIServiceUrl))
                    {
                        App.BaseAPIServiceUrl = Settings.BaseAPIServiceUrl;
                    }
                        
                    client.BaseAddress = new Uri(App.BaseAPIServiceUrl);

                    using var response = await client.GetAsync(serviceUri);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = response.Content.ReadAsStringAsync().Result;

                        if (result != "" && ValidateError(result))
                        {
                            // The parse runs before the logout check. A body that is not valid
                            // JSON therefore ends with an Error status, even if it contains the
                            // logout text.
                            var dynamicObj = JsonConvert.DeserializeObject<object>(result);

                            // A body containing this exact, case-sensitive text gets
                            // HttpStatusCode.InternalServerError and is otherwise left default.
                            // LoyaltyService.GetLoyaltyPointAsync turns that code into a
                            // LoyaltyPoint with HasLoggedOut set.
                            if (result.Contains("Customer has been forced logged out."))
                            {
                                dataResult.HttpStatusCode = HttpStatusCode.InternalServerError;
                            }
                            else
                            {
                                if (dynamicObj != null)
                                    dataResult = JsonConvert.DeserializeObject<SingleDataResult<T>>(dynamicObj.ToString());
                                else
                                    dataResult = JsonConvert.DeserializeObject<SingleDataResult<T>>(result);
                            }
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                catch (TaskCanceledException e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                catch (Exception e)
                {
                    dataResult.ResultStatus = new ResultStatus { StatusCode = StatusCode.Error, Message = e.Message };
                }
                finally
                { }
            }

            return dataResult;
        }

        protected virtual async void Log(string format, params object[] args)
        {
        }

        protected async Task HandleNotification(string messageTitle, string messageBody)
        {
        }
        /// <summary>
        /// Nothing to release, because each helper disposes its own HttpClient and response.
        /// </summary>
        public void Dispose()
        {
        }
        /// <summary>
        /// Rejects a body only when it contains both "!DOCTYPE html" and "Error", matched
        /// case-sensitively. Example: "&lt;!DOCTYPE html&gt;...Server Error..." returns false. An
        /// HTML page without "Error" returns true and then fails JSON deserialization in the
        /// caller.
        /// </summary>
        protected bool ValidateError(string result)
        {
            bool isValidated = true;

            if (result.Contains("!DOCTYPE html") && result.Contains("Error"))
            {
                isValidated = false;
            }

            return isValidated;
        }
    }
    /// <summary>
    /// Envelope for list replies. The constructor pre-fills ResultStatus and Data so catch blocks
    /// can assign to ResultStatus and callers can read Data when nothing was deserialized. A JSON
    /// reply with an explicit null can still set either one to null.
    /// </summary>
    public class DataResult<T>
    {
        public List<T> Data { get; set; }
        public int Count { get; set; }
        public ResultStatus ResultStatus { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public DataResult()
        {
            ResultStatus = new ResultStatus();
            Data = new List<T>();
        }
    }

    /// <summary>
    /// Single-item envelope. Data starts as default(T), for example false for the bool that
    /// ForceLogout reads, or null for reference types.
    /// </summary>
    public class SingleDataResult<T>
    {
        public T Data { get; set; }
        public int Count { get; set; }
        public ResultStatus ResultStatus { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public SingleDataResult()
        {
            ResultStatus = new ResultStatus();
        }
    }
    /// <summary>
    /// Filled from the server's JSON or by the catch blocks, which put the exception text in
    /// Message.
    /// </summary>
    public class ResultStatus
    {
        public StatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public string Operation { get; set; }
    }
}
