/*
 * Constants for the account code; AccountManager joins this file name to AppDataPath.
 */
namespace Torlavex.AppBase.Consts
{
    public static class AccountConsts
    {
        /// <summary>
        /// 应用数据目录下保存登录凭证的文件名
        /// </summary>
        public const string LoginTokenFileName = "LoginToken.dat";
    }
}
