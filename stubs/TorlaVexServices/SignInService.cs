/*
 * Stand-in for the maker's sign-in/account server (no such server can be had here), compiled into
 * TorlaVex.Framework. It answers from the device and the token alone: a device gets a non-VIP
 * tourist, a login gets a logged-in non-VIP user with a token, and that token gives the same user
 * back (auto-login, refresh). Nothing here can make a user VIP.
 */
using System.Text.RegularExpressions;
using Torlavex.Models.App;

namespace TorlaVex.Services
{
    public static class SignInService
    {
        private const string TokenPrefix = "signin:";

        public static User Tourist(string deviceId)
        {
            return new User { Id = deviceId, DeviceUserId = deviceId, AccountType = AccountType.Tourist };
        }

        public static User Login(string deviceId)
        {
            return UserOf(deviceId);
        }

        /// <summary>
        /// The user a token was issued to, or null for a token this server never issued (devices have
        /// ids of 16 hex digits).
        /// </summary>
        public static User GetUser(string token)
        {
            if (token == null || !Regex.IsMatch(token, "^" + TokenPrefix + "[0-9a-f]{16}$"))
            {
                return null;
            }
            return UserOf(token.Substring(TokenPrefix.Length));
        }

        private static User UserOf(string deviceId)
        {
            string id = "u" + deviceId;
            return new User
            {
                Id = id,
                Name = "用户" + id.Substring(id.Length - 4),
                AccountType = AccountType.Normal,
                DeviceUserId = deviceId,
                Token = TokenPrefix + deviceId,
                IsVip = false,
            };
        }
    }
}
