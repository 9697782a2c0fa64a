// Stand-in for the talreZa Commerce web API: the state it keeps (loaded from data.json, changed by the app's calls).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace talreZa.Commerce.Server
{
    public class ServerData
    {
        public JObject Settings = new JObject();
        public Dictionary<string, string> Topics = new Dictionary<string, string>();
        public List<Special> Specials = new List<Special>();
        public Dictionary<string, bool> StoreOpenDays = new Dictionary<string, bool>();
        public List<DateTime> DisableDates = new List<DateTime>();
        public decimal PointsPerDollar = 1;
        public DateTime? Now;
        public List<Customer> Customers = new List<Customer>();
        public List<Category> Categories = new List<Category>();
        public List<Product> Products = new List<Product>();
        public List<CondimentGroup> CondimentGroups = new List<CondimentGroup>();
        public List<Order> Orders = new List<Order>();
    }

    public class Special
    {
        public DateTime From;
        public string Body;
    }

    public class Customer
    {
        public int Id;
        public string FirstName, LastName, Phone, Email, Pin;
        public decimal Points;
        public bool LoggedIn;
        public List<string> Devices = new List<string>();
        public List<Line> Cart = new List<Line>();
        public string DeleteToken, DeleteCode;
    }

    public class Line
    {
        public int Id, ProductId, Quantity;
        public List<int> Condiments = new List<int>();
    }

    public class Order
    {
        public int Id, CustomerId;
        public Guid Guid = Guid.NewGuid();
        public string Status, PickupTime, AccessCode;
        public DateTime CreatedOn, PickupDate;
        public List<Line> Lines = new List<Line>();
    }

    public class Category
    {
        public int Id;
        public string Name;
    }

    public class Product
    {
        public int Id, CategoryId;
        public string Family, Description, FullDescription, ImageUrl;
        public decimal Price;
        public List<int> CondimentGroups = new List<int>();
    }

    public class CondimentGroup
    {
        public int Id;
        public string Description;
        public bool IsMultipleOption;
        public List<Condiment> Condiments = new List<Condiment>();
    }

    public class Condiment
    {
        public int Id, PLUID;
        public string Description;
        public decimal Price;
    }

    public class Message
    {
        public string To, Text;
    }
}
