/*
 * A plain data shape for a purchase item read from JSON. Newtonsoft.Json maps its properties by
 * name, with integer price, discount and VIP type values.
 */
using System.Collections.Generic;

namespace TorlaVex.AccountPay.Model
{
    public class PurchaseItemJsonModel
    {
        public string StoreID { get; set; }
        public string Name { get; set; }

        public List<string> DataServicesPlatform { get; set; }

        public int Price { get; set; }
        public int Discount { get; set; }
        public int Discount01 { get; set; }
        public int VIPType { get; set; }

        public bool IsRecommand { get; set; }

    }
}
