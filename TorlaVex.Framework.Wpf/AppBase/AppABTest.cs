using System;
using System.Threading.Tasks;
using TorlaVex.AbExperiment;

namespace Torlavex.AppBase
{
    /// <summary>
    /// A/B 实验分组，由 TorlaVex.AbExperiment 按实验配置的权重分组并记在注册表里
    /// </summary>
    public class AppABTest
    {
        private enum Role
        {
            A,
            B,
        }

        /// <summary>
        /// 首次判断分组前取一次实验配置；取不到时各实验都在默认组 A
        /// </summary>
        private readonly Lazy<bool> _initialized = new Lazy<bool>(() =>
        {
            try
            {
                // On the thread pool, so that blocking here never waits on the UI thread's own continuations.
                Task.Run(() => ABTestHelpers.Initialize()).Wait();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return true;
        });

        /// <summary>
        /// 用户在实验 name 中是否属于分组 role（"A"/"B"）。还没有分组的用户按配置的权重分一次组，之后一直用这个组
        /// </summary>
        public bool IsRole(string name, string role)
        {
            _ = _initialized.Value;
            return ABTestHelpers.NewUserGetRoleGroup<Role>(name, true).ToString() == role;
        }
    }
}
