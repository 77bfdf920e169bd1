namespace Torlavex.Models.App
{
    /// <summary>
    /// 商品（会员套餐）
    /// </summary>
    public class GoodsInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public VipType VipType { get; set; }

        /// <summary>
        /// 售价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        public decimal OrgPrice { get; set; }

        /// <summary>
        /// 货币符号 eg:"￥"
        /// </summary>
        public string Unit { get; set; }

        public string Desc1 { get; set; }

        public string Desc2 { get; set; }

        public string Desc3 { get; set; }

        /// <summary>
        /// 是否推荐
        /// </summary>
        public bool Recommended { get; set; }
    }
}
