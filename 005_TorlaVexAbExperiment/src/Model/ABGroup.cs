/*
 * Shapes of the downloaded A/B configuration: a root holding experiment entries, each with a name,
 * an open flag, a version, weighted groups and a pipe-separated code list exposed as Names. The
 * helper matches entries on ABTestName and IsOpen, then draws among Weights by ABGroupName.
 */
namespace TorlaVex.AbExperiment.Model
{
    public class ABGroup
    {
        public ABGroupDetail[] ABGroups { get; set; }
    }

    public class ABGroupDetail
    {
        public string ABTestName { get; set; }

        public string[] ABGroups { get; set; }

        /// <summary>
        /// 是否开启.1开启，0关闭
        /// </summary>
        public int IsOpen { get; set; }

        /// <summary>
        /// 版本，末位随着细微版本号增加1，用于ABTest刷新。策划维护。非header中的软件版本号
        /// </summary>
        public string Version { get; set; }

        public GroupWeight[] Weights { get; set; }

        public string Codes { get; set; }

        /// <summary>
        /// 注册名称枚举字符串值；
        /// </summary>
        public string[] Names => Codes?.Split('|');
    }

    public class GroupWeight
    {
        public string ABGroupName { get; set; }

        /// <summary>
        /// Scaled by 100 into integer shares, so 0.25 counts as 25.
        /// </summary>
        public double Weight { get; set; }
    }
}
