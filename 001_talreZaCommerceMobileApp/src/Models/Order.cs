/*
 * Result of an order, with ids, shipping option, total, errors and status code.
 */
using System;
using System.Collections.Generic;
using talreZa.Commerce.Mobile.App.Services;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class Order
    {
        public int OrderId { get; set; }
        public Guid OrderGuid { get; set; }
        public ShippingOption ShippingOption { get; set; }
        public OrderSummary SummaryTotal { get; set; }
        public List<string> Errors { get; set; }
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// The total is held as a string, not a number.
        /// </summary>
        public class OrderSummary
        {
            public string OrderTotal { get; set; }
        }
    }
}
