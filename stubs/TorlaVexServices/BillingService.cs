/*
 * Stand-in for the maker's billing/payment server (no such server can be had here), compiled into
 * TorlaVex.Framework. Goods come from the small data file Goods.json beside this file. An order for
 * known goods by a signed-in user is recorded with the goods' own price, an order id and a payment
 * address (the QR code's content); every order is answered unpaid, since nothing here can take a
 * payment, so no order ever makes a user VIP.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torlavex.Models.App;

namespace TorlaVex.Services
{
    public static class BillingService
    {
        private static readonly Lazy<string> GoodsJson = new Lazy<string>(() =>
        {
            using (var stream = typeof(BillingService).Assembly.GetManifestResourceStream("TorlaVex.Services.Goods.json"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        });

        private static readonly Dictionary<string, OrderInfo> Orders = new Dictionary<string, OrderInfo>();

        /// <summary>
        /// The known goods among the IDs, in the order asked for; each call gives new objects.
        /// </summary>
        public static GoodsInfo[] GetGoods(IEnumerable<string> ids)
        {
            var goods = JObject.Parse(GoodsJson.Value)["Goods"].ToObject<GoodsInfo[]>();
            return ids.Select(id => goods.FirstOrDefault(g => g.Id == id)).Where(g => g != null).ToArray();
        }

        public static OrderInfo CreateOrder(OrderInfo order, User user)
        {
            if (string.IsNullOrEmpty(user?.Token))
            {
                throw new InvalidOperationException("Only a signed-in user can place an order.");
            }
            var goods = GetGoods(new[] { order.GoodsId }).FirstOrDefault()
                ?? throw new ArgumentException($"Unknown goods \"{order.GoodsId}\".");
            string id = Guid.NewGuid().ToString("N");
            var created = new OrderInfo
            {
                Id = id,
                GoodsId = goods.Id,
                PayType = order.PayType,
                Source = order.Source,
                Price = goods.Price,
                PayUrl = $"order:{order.PayType}:{id}",
                IsPaid = false,
            };
            lock (Orders)
            {
                Orders[id] = created;
            }
            // The caller gets a copy: nothing it does to it changes the recorded order.
            return JObject.FromObject(created).ToObject<OrderInfo>();
        }

        /// <summary>
        /// Whether an order was paid: always false.
        /// </summary>
        public static bool IsPaid(string orderId)
        {
            lock (Orders)
            {
                if (orderId == null || !Orders.ContainsKey(orderId))
                {
                    throw new ArgumentException($"Unknown order \"{orderId}\".");
                }
                return Orders[orderId].IsPaid;
            }
        }
    }
}
