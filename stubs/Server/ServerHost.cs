// Stand-in for the talreZa Commerce web API: the host and every endpoint the app calls, answered from the state in ServerData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace talreZa.Commerce.Server
{
    public class ServerHost
    {
        public static readonly List<Message> AllMessages = new List<Message>();
        private readonly object _gate = new object();
        private readonly Random _random = new Random();
        private int _lineId;

        public WebApplication App { get; private set; }
        public string BaseUrl { get; private set; }
        public ServerData Data { get; private set; }
        public List<Message> Outbox { get; } = new List<Message>();

        public static ServerHost Start(string url = "http://127.0.0.1:0", string dataFile = null)
        {
            var host = new ServerHost();
            host.Data = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            host.App = builder.Build();
            host.MapAll();
            host.App.StartAsync().GetAwaiter().GetResult();
            host.BaseUrl = host.App.Urls.First().TrimEnd('/');
            return host;
        }

        public Task StopAsync() => App.StopAsync();

        private DateTime Now => Data.Now ?? DateTime.Now;

        private void Map(string path, Func<IQueryCollection, JObject, string> handler)
        {
            App.Map(path, (RequestDelegate)(async ctx =>
            {
                var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                var body = text.TrimStart().StartsWith("{") ? JObject.Parse(text) : new JObject();
                string result;
                lock (_gate)
                {
                    result = handler(ctx.Request.Query, body);
                }
                ctx.Response.ContentType = "application/json";
                await ctx.Response.WriteAsync(result);
            }));
        }

        private void Page(string path, Func<Func<string, string>, IResult> handler)
        {
            App.MapGet(path, (HttpContext ctx) =>
            {
                lock (_gate)
                {
                    return handler(k => ctx.Request.RouteValues.TryGetValue(k, out var v) ? v?.ToString() : ctx.Request.Query[k].ToString());
                }
            });
        }

        private static IResult Html(string body) => Results.Content($"<html><body>{body}</body></html>", "text/html");
        private static string Envelope(object data, int count, string code, string message) =>
            JsonConvert.SerializeObject(new { Data = data, Count = count, ResultStatus = new { StatusCode = code, Message = message, Operation = "" }, HttpStatusCode = "OK" });
        private static string List(IEnumerable<object> items) => Envelope(items.ToList(), items.Count(), "Success", "");
        private static string One(object item) => Envelope(item, 1, "Success", "");
        private static string Fail(string code, string message) => Envelope(null, 0, code, message);
        private static string Forbidden() => Fail("Forbidden", "Customer is not logged in.");
        private static JToken Get(JToken o, string key) => (o as JObject)?.GetValue(key, StringComparison.OrdinalIgnoreCase);
        private static string S(JToken o, string key) => Get(o, key)?.ToString();
        private static string Q(IQueryCollection q, string key) => q[key].ToString();
        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
        private static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        private static string Money(decimal v) => "$" + v.ToString("0.00", CultureInfo.InvariantCulture);

        private T Setting<T>(string key) => Data.Settings.Value<T>(key);
        private TimeSpan? Time(string key) => TimeSpan.TryParse(Setting<string>(key), CultureInfo.InvariantCulture, out var v) ? v : null;
        private Customer Find(string id) => Data.Customers.FirstOrDefault(c => c.Id.ToString() == id);
        private Customer Active(string id) => Find(id) is Customer c && c.LoggedIn ? c : null;
        private Product Prod(int id) => Data.Products.FirstOrDefault(p => p.Id == id);
        private CondimentGroup Group(int id) => Data.CondimentGroups.First(g => g.Id == id);
        private Order Pending(string guid) => Guid.TryParse(guid, out var g) ? Data.Orders.FirstOrDefault(o => o.Guid == g && o.Status == "Pending") : null;
        private IEnumerable<(CondimentGroup g, Condiment c)> Chosen(Line l) => from g in Data.CondimentGroups from c in g.Condiments where l.Condiments.Contains(c.Id) select (g, c);
        private decimal LineTotal(Line l) => l.Quantity * (Prod(l.ProductId).Price + Chosen(l).Sum(x => x.c.Price));
        private decimal Total(Order o) => o.Lines.Sum(LineTotal);
        private string Name(Line l) => Prod(l.ProductId).FullDescription ?? Prod(l.ProductId).Description;

        private void Send(string to, string text)
        {
            var message = new Message { To = to, Text = text };
            Outbox.Add(message);
            lock (AllMessages)
            {
                AllMessages.Add(message);
            }
            Console.WriteLine($"[outbox] to {to}: {text}");
        }

        private string Receipt(Order o)
        {
            var lines = o.Lines.Select(l => $"{l.Quantity} x {Name(l)}  {Money(LineTotal(l))}" + string.Concat(Chosen(l).Select(x => $"\n    + {x.c.Description} {Money(x.c.Price)}")));
            return $"talreZa Commerce receipt #{o.Id}\n{o.CreatedOn:yyyy-MM-dd HH:mm}\n{string.Join("\n", lines)}\nTotal {Money(Total(o))}\n{o.Status}";
        }

        private object ProductJson(Product p) => new
        {
            ID = p.Id,
            p.Description,
            FullDescription = p.FullDescription ?? p.Description,
            OriginalPrice = p.Price,
            ImageUrl = p.ImageUrl ?? "default-image.png",
            CondimentGroups = p.CondimentGroups.Select(Group).Select(g => new
            {
                CondimentGroupID = g.Id,
                ProductId = p.Id,
                g.Description,
                g.IsMultipleOption,
                Condiments = g.Condiments.Select(c => new { CondimentID = c.Id, c.Description, c.PLUID, c.Price, IsChargeable = c.Price > 0 })
            })
        };

        private string CartOf(string id)
        {
            var c = id == "0" || id == "" ? new Customer() : Active(id);
            return c == null ? Forbidden() : List(new[]
            {
                new
                {
                    ShoppingCartItems = c.Cart.Select(l => new
                    {
                        ID = l.Id,
                        l.ProductId,
                        Description = Name(l),
                        Prod(l.ProductId).Price,
                        l.Quantity,
                        Condiments = Chosen(l).Select(x => new { CondimentGroupId = x.g.Id.ToString(), CondimentID = x.c.Id, x.c.Description, x.c.PLUID, x.c.Price, PriceInclTax = x.c.Price, PriceExclTax = Math.Round(x.c.Price / 1.1m, 2) })
                    }),
                    Total = Money(c.Cart.Sum(LineTotal))
                }
            });
        }

        private DateTime NextPickup()
        {
            int step = Math.Max(1, Setting<int>("PickupTimeIncrement"));
            var start = Time("StartTradingTime") ?? TimeSpan.Zero;
            var end = Time("EndTradingTime") ?? TimeSpan.FromHours(24);
            var t = Now.AddMinutes(Setting<int>("PickupTimeAdditional"));
            t = t.Date.AddMinutes(Math.Ceiling(t.TimeOfDay.TotalMinutes / step) * step);
            for (int i = 0; i < 400; i++)
            {
                if (t.TimeOfDay < start)
                    t = t.Date + start;
                if (Data.StoreOpenDays.GetValueOrDefault(t.DayOfWeek.ToString(), true) && !Data.DisableDates.Contains(t.Date) && t.TimeOfDay <= end)
                    break;
                t = t.Date.AddDays(1) + start;
            }
            return t;
        }

        // The app adds a day to each disabled date it receives, so they are sent one day early.
        private object Shipping(DateTime pickup, string time) => new
        {
            PickupDate = pickup,
            PickupTime = time,
            ServerCurrentTime = Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture),
            StoreOpenDays = Data.StoreOpenDays,
            DisableDates = Data.DisableDates.Select(d => d.Date.AddDays(-1))
        };

        private void Pickup(Order o, JToken option)
        {
            o.PickupDate = (DateTime?)Get(option, "PickupDate") ?? NextPickup();
            o.PickupTime = S(option, "PickupTime") ?? o.PickupDate.ToString("HH:mm");
        }

        private object OrderJson(Order o) => new
        {
            OrderId = o.Id,
            OrderGuid = o.Guid,
            OrderStatus = o.Status,
            o.CreatedOn,
            ShippingOption = Shipping(o.PickupDate, o.PickupTime),
            SummaryTotal = new { OrderTotal = Money(Total(o)) },
            Errors = new string[0]
        };

        private void MapAll()
        {
            Map("/api/initialize", (q, b) => JsonConvert.SerializeObject(new[] { new { Key = "App.BaseAPIServiceUrl", Value = BaseUrl } }));
            Map("/Plugins/Xpress/GetSettings", (q, b) => List(new[] { Data.Settings }));
            foreach (var topic in new[] { "TermsAndCondition", "LoyaltyBenefits", "PaymentResultSuccess", "PaymentResultFail", "AboutUs" })
            {
                Map("/Plugins/Xpress/Get" + topic, (q, b) => List(new[] { new { Body = Data.Topics.GetValueOrDefault(topic, ""), NeedUpdate = false } }));
            }
            Map("/Plugins/Xpress/GetProductSpecial", (q, b) =>
            {
                long.TryParse(Q(q, "date"), out var ticks);
                var s = Data.Specials.Where(x => ticks == 0 || x.From.Ticks <= ticks).OrderBy(x => x.From).LastOrDefault();
                return List(s == null ? new object[0] : new[] { new { s.Body, ServerModifiedDate = s.From.Ticks.ToString(), NeedUpdate = false } });
            });

            Map("/Plugins/Loyalty/Registration", (q, b) =>
            {
                string first = S(b, "FirstName"), last = S(b, "LastName"), phone = Digits(S(b, "Phone")), email = S(b, "Email");
                if (new[] { first, last, phone, email }.Any(string.IsNullOrWhiteSpace))
                    return Fail("Error", "Please complete your details.");
                if (Data.Customers.Any(c => Digits(c.Phone) == phone))
                    return Fail("Error", "This mobile number is already registered.");
                var customer = new Customer
                {
                    Id = Data.Customers.Select(c => c.Id).Concat(Data.Orders.Select(o => o.CustomerId)).DefaultIfEmpty(0).Max() + 1,
                    FirstName = first.Trim(),
                    LastName = last.Trim(),
                    Phone = phone,
                    Email = email.Trim(),
                    Pin = _random.Next(1000, 10000).ToString()
                };
                Data.Customers.Add(customer);
                Send(phone, $"Your talreZa PIN is {customer.Pin}");
                return One(new { CustomerId = customer.Id.ToString() });
            });
            Map("/Plugins/Loyalty/GetLoginUserDetails", (q, b) =>
            {
                var u = Get(b, "UniqueUser");
                var c = Data.Customers.FirstOrDefault(x => Same(x.FirstName, S(u, "FirstName")) && Same(x.LastName, S(u, "LastName")) && Digits(x.Phone) == Digits(S(u, "Phone")));
                if (c == null)
                    return One(new { CustomerId = "", Email = "" });
                return One(new { CustomerId = c.Id.ToString(), c.FirstName, c.LastName, c.Phone, c.Email, PINNumber = Setting<bool>("ByPassPINOnExistingUser") ? c.Pin : "" });
            });
            Map("/Plugins/Loyalty/LoginAuthentication", (q, b) =>
            {
                var c = Find(S(b, "CustomerId"));
                if (c == null)
                    return Fail("Error", "Customer not found.");
                if (c.Pin != S(b, "PINNumber")?.Trim())
                    return Fail("Error", "The PIN you entered is incorrect.");
                c.LoggedIn = true;
                var device = S(b, "DeviceId");
                if (!string.IsNullOrEmpty(device) && !c.Devices.Contains(device))
                    c.Devices.Add(device);
                return One(true);
            });
            Map("/Plugins/Loyalty/ForgotPIN", (q, b) =>
            {
                var c = Find(S(b, "CustomerId")) ?? Data.Customers.FirstOrDefault(x => Digits(S(b, "Phone")) != "" && Digits(x.Phone) == Digits(S(b, "Phone")));
                if (c == null)
                    return Fail("Error", "Customer not found.");
                Send(c.Phone, $"Your talreZa PIN is {c.Pin}");
                return One(true);
            });
            Map("/Plugins/Loyalty/GetCustomerLoyaltySummaryByCustomerUID", (q, b) =>
            {
                var c = Active(Q(q, "customerId"));
                if (c == null)
                    return Fail("Error", "Customer has been forced logged out.");
                return One(new { CustomerID = c.Id.ToString(), LoyaltyPoints = c.Points.ToString(CultureInfo.InvariantCulture), HasLoggedOut = false });
            });
            Map("/Plugins/Loyalty/ForceLogout", (q, b) =>
            {
                if (Find(Q(q, "customerId")) is Customer c)
                    c.LoggedIn = false;
                return One(true);
            });
            Map("/Plugins/Loyalty/RequestDeleteAccount", (q, b) =>
            {
                var c = Find(S(b, "customerId"));
                if (c == null)
                    return Fail("Error", "Customer not found.");
                c.DeleteToken = Guid.NewGuid().ToString("N");
                c.DeleteCode = _random.Next(100000, 1000000).ToString();
                Send(c.Phone, $"Your talreZa account deletion code is {c.DeleteCode}");
                return One(c.DeleteToken);
            });
            Map("/Plugins/Loyalty/DeleteAccount", (q, b) =>
            {
                var c = Find(S(b, "customerId"));
                if (c?.DeleteToken == null || c.DeleteToken != S(b, "token") || c.DeleteCode != S(b, "pinNumber")?.Trim())
                    return Envelope(false, 0, "Error", "The code you entered is incorrect.");
                Data.Customers.Remove(c);
                return One(true);
            });

            Map("/Plugins/Xpress/GetTransaction", (q, b) => List(Data.Orders
                .Where(o => o.CustomerId.ToString() == Q(q, "customerId") && (o.Status == "Paid" || o.Status == "Refunded"))
                .OrderByDescending(o => o.CreatedOn)
                .Select(o => new { o.Id, OrderTotal = Money(Total(o)), CreatedOn = o.CreatedOn.ToString("dd/MM/yyyy"), CollectionDate = o.PickupTime ?? o.CreatedOn.ToString("HH:mm"), PaymentStatus = o.Status, InvoiceImageUrl = $"Receipts.{o.Id}.txt" })));
            Page("/Receipts/{id}.txt", q => Data.Orders.FirstOrDefault(o => o.Id.ToString() == q("id")) is Order o ? Results.Text(Receipt(o)) : Results.NotFound());
            Map("/Plugins/Xpress/SendReceipt", (q, b) =>
            {
                var o = Data.Orders.FirstOrDefault(x => x.Id.ToString() == S(b, "OrderId"));
                if (o != null)
                    Send(S(b, "Email"), Receipt(o));
                return List(new object[] { o != null });
            });

            Map("/Plugins/Xpress/GetCategories", (q, b) => List(Data.Categories
                .Where(c => Q(q, "id") is var id && (id == "" || id == "0" || id == c.Id.ToString()))
                .Select(c => new
                {
                    CategoryID = c.Id,
                    CategoryName = c.Name,
                    Products = Data.Products.Where(p => p.CategoryId == c.Id).GroupBy(p => p.Family ?? p.Id.ToString()).Select(f => ProductJson(f.First()))
                })));
            Map("/Plugins/Xpress/GetProductDetail", (q, b) =>
            {
                var p = Data.Products.FirstOrDefault(x => x.Id.ToString() == Q(q, "id"));
                return List(p == null ? new object[0] : Data.Products.Where(x => x == p || (p.Family != null && x.Family == p.Family)).Select(ProductJson));
            });
            Map("/Plugins/Xpress/GetShoppingCart", (q, b) => CartOf(Q(q, "customerId")));
            Map("/Plugins/Xpress/AddToCart", (q, b) =>
            {
                var c = Active(S(b, "customerId"));
                var p = Data.Products.FirstOrDefault(x => x.Id.ToString() == S(b, "productId"));
                if (c == null)
                    return Forbidden();
                if (p == null)
                    return Fail("Warning", "Product not found.");
                var chosen = (Get(b, "condiments") as JArray ?? new JArray()).Select(x => S(x, "CondimentID")).ToList();
                var condiments = p.CondimentGroups.SelectMany(g => Group(g).Condiments).Select(x => x.Id).Where(x => chosen.Contains(x.ToString())).OrderBy(x => x).ToList();
                var line = c.Cart.FirstOrDefault(l => l.ProductId == p.Id && l.Condiments.SequenceEqual(condiments));
                if (line == null)
                    c.Cart.Add(line = new Line { Id = ++_lineId, ProductId = p.Id, Condiments = condiments });
                line.Quantity += Math.Max(1, (int?)Get(b, "itemQuantity") ?? 1);
                return CartOf(c.Id.ToString());
            });
            Map("/Plugins/Xpress/DeleteItem", (q, b) =>
            {
                Active(Q(q, "customerId"))?.Cart.RemoveAll(l => l.Id.ToString() == Q(q, "cartItemId"));
                return CartOf(Q(q, "customerId"));
            });

            Map("/Plugins/Xpress/Checkout", (q, b) =>
            {
                if (Active(S(b, "customerId")) == null)
                    return Forbidden();
                var t = NextPickup();
                return List(new[] { new { ShippingOption = Shipping(t, t.ToString("HH:mm")) } });
            });
            Map("/Plugins/Xpress/PlaceOrder", (q, b) =>
            {
                var c = Active(S(b, "customerId"));
                if (c == null)
                    return Forbidden();
                if (c.Cart.Count == 0)
                    return Fail("Warning", "Cart is empty");
                var o = new Order { Id = Data.Orders.Select(x => x.Id).DefaultIfEmpty(1000).Max() + 1, CustomerId = c.Id, Status = "Pending", CreatedOn = Now, Lines = c.Cart.ToList() };
                Pickup(o, Get(b, "shipOption"));
                c.Cart.Clear();
                Data.Orders.Add(o);
                return List(new[] { OrderJson(o) });
            });
            Map("/Plugins/Xpress/GetIncompleteOrder", (q, b) =>
            {
                var id = Q(q, "customerId");
                if (id == "0" || id == "")
                    return List(new object[0]);
                var c = Active(id);
                return c == null ? Forbidden() : List(Data.Orders.Where(o => o.CustomerId == c.Id && o.Status == "Pending").Select(OrderJson));
            });
            Map("/Plugins/Xpress/ProcessIncompleteOrder", (q, b) =>
            {
                var c = Active(S(b, "customerId"));
                var o = Pending(S(b, "orderGuid"));
                if (c == null)
                    return Forbidden();
                if (o?.CustomerId != c.Id)
                    return Fail("Warning", "Order not found.");
                Pickup(o, Get(b, "shippingOption"));
                return List(new object[] { true });
            });
            Map("/Plugins/Xpress/CancelOrder", (q, b) =>
            {
                var c = Active(S(b, "customerId"));
                var o = Pending(S(b, "orderGuid"));
                if (c == null)
                    return Forbidden();
                if (o?.CustomerId != c.Id)
                    return List(new[] { new { Errors = new[] { "Order not found." } } });
                o.Status = "Cancelled";
                return List(new[] { OrderJson(o) });
            });

            Page("/Plugins/eWayRapid/Payment", q =>
            {
                var o = Pending(q("id"));
                if (o == null)
                    return Html("<p>Order not found or already paid.</p>");
                o.AccessCode = Guid.NewGuid().ToString("N");
                var local = new UriBuilder(BaseUrl) { Host = "localhost" }.Uri.ToString().TrimEnd('/');
                return Html($"<h1>Payment</h1><p>Order #{o.Id}: {Money(Total(o))}</p>"
                    + $"<a href=\"{local}/PaymentComplete?isMobileApp=True&AccessCode={o.AccessCode}\">Pay</a> "
                    + $"<a href=\"{BaseUrl}/PaymentCompleteMobile?isMobileApp=true&id={o.Guid}&error=1\">Decline</a> "
                    + $"<a href=\"{BaseUrl}/CancelPayment\">Cancel</a>");
            });
            Page("/PaymentComplete", q =>
            {
                var o = Pending(q("id"));
                bool paid = o?.AccessCode != null && o.AccessCode == q("AccessCode");
                if (paid)
                {
                    o.Status = "Paid";
                    o.CreatedOn = Now;
                    if (Data.Customers.FirstOrDefault(c => c.Id == o.CustomerId) is Customer c)
                        c.Points += Math.Floor(Total(o) * Data.PointsPerDollar);
                }
                return Results.Redirect($"{BaseUrl}/PaymentCompleteMobile?isMobileApp=true&id={q("id")}" + (paid ? "" : "&error=1"));
            });
            Page("/PaymentCompleteMobile", q => Html("<p>Payment " + (q("error") == "1" ? "failed" : "completed") + ".</p>"));
            Page("/CancelPayment", q => Html("<p>Payment cancelled.</p>"));
        }
    }
}
