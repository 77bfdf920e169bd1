/*
 * Fetches the product list as JSON from a remote URL and keeps only the entries for the current
 * channel in one lazily created shared instance. The download runs inside the constructor, so
 * ProductsList is already filled when Instance first returns.
 */
using TorlaVex.AccountPay.Model;
using TorlaVex.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorlaVex.AccountPay.Hepler
{
    /// <summary>
    /// 商品获取工具类
    /// </summary>
    public class ProductDownloadHelper
    {
        private static ProductDownloadHelper instance;
        public List<PurchaseItemJsonModel> ProductsList = new List<PurchaseItemJsonModel>();

        
        private ProductDownloadHelper()
        {
            // Field initializers run before this body, so OssConfigPath is already set here.
            DownLoadMsg();
        }

        public static ProductDownloadHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProductDownloadHelper();
                }
                return instance;
            }
        }

        //产品的绝对路径
        public readonly string AppConfigPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AccountConfig.PackageName);

        /// <summary>
        /// 配置文件 路径
        /// </summary>
        public readonly string OssConfigPath = "https://config.example/pc-config/AudioConverter/AudioConverter_Pordcut_V1.0.json";

        public void DownLoadMsg()
        {

            // Keeps the entries whose DataServicesPlatform contains the channel's ToString text,
            // and replaces the list on each call rather than appending to it.
            ProductsList = FileDownloadHelper.GetJsonData<List<PurchaseItemJsonModel>>(OssConfigPath)
                    .Where(x => x.DataServicesPlatform.Contains(TorlaVex.Config.AccountConfig.PackageChanne.ToString())).ToList();

        }


    }
}
