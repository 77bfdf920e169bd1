using System;

namespace Torlavex.Models.App
{
    /// <summary>
    /// 账号服务返回的用户信息
    /// </summary>
    public class User
    {
        /// <summary>
        /// 用户 Id，游客为设备 Id
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        public AccountType AccountType { get; set; }

        /// <summary>
        /// 登录所在设备的 Id
        /// </summary>
        public string DeviceUserId { get; set; }

        /// <summary>
        /// 头像，Base64 编码的图片
        /// </summary>
        public string Avatar { get; set; }

        public bool IsVip { get; set; }

        public bool IsPermanentVip { get; set; }

        public DateTime? VipExpiredTime { get; set; }

        /// <summary>
        /// 登录凭证，游客为空
        /// </summary>
        public string Token { get; set; }
    }
}
