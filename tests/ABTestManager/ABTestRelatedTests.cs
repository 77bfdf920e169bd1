/*
 * Tests ABTestRelated through the disk and static state it shares: the role file under the app
 * data folder, AccountConfig.PackageChanne and ABTestAccountHelper.ABUseCajWebApi. RoleFile resets
 * that state before each test that depends on it, and the tests then check how a role is drawn by
 * weight, stored and reused, which role is given when the config does not apply, and how HeaderDic
 * reports the stored role.
 */
using ABTestManager;
using System.IO;
using System.Linq;
using System.Text;
using TorlaVex.Config;
using TorlaVex.Tool.Utils;
using Torlavex.Models.App;
using Xunit;

namespace GamesGraphicsMedia.Tests.ABTestManager
{
    public class ABTestRelatedTests
    {
        /// <summary>
        /// Doubled braces and doubled quotes in this verbatim interpolated string become literal
        /// ones, so Config("1", "Official", w) gives
        /// {"abUseCajWebApi":{"isOpen":"1","platforms":["Official"],"ab_config":[w]}}.
        /// </summary>
        private static string Config(string isOpen, string platform, string weights) =>
            $@"{{""abUseCajWebApi"":{{""isOpen"":""{isOpen}"",""platforms"":[""{platform}""],""ab_config"":[{weights}]}}}}";

        /// <summary>
        /// Role "a" has weight 0 and role "b" has weight 1, so a weighted draw can only pick "b",
        /// which makes the assignment predictable.
        /// </summary>
        private static readonly string OnlyB = Config("1", "Official", @"{""a"":""0""},{""b"":""1""}");

        private static string RoleFile()
        {
            // Setting the channel to Official makes it match the platform list in OnlyB. Deleting
            // the role file makes the next analyticalData call draw a new role.
            AccountConfig.PackageChanne = PublishPlatform.Official;
            string path = PathUtils.CreateUserRoleFilePath(ABTestRelated.abUseCajWebApi, ABTestRelated.userRoleFolderName);
            File.Delete(path);
            return path;
        }

        [Fact]
        public void AnalyticalData_AssignsTheRoleByWeightAndReusesTheRoleFile()
        {
            string roleFile = RoleFile();
            var related = new ABTestRelated();

            Assert.Equal("b", related.analyticalData(OnlyB, ABTestRelated.abUseCajWebApi));
            Assert.Equal("b", File.ReadAllText(roleFile));
            Assert.Equal("b", ABTestAccountHelper.ABUseCajWebApi);

            // "c" is not a role in the config, so getting it back shows that a stored role is used
            // before any draw.
            File.WriteAllText(roleFile, "c");
            Assert.Equal("c", related.analyticalData(OnlyB, ABTestRelated.abUseCajWebApi));
        }

        [Fact]
        public void AnalyticalData_GivesTheDefaultRole_ForAnotherChannelAClosedTestOrBadJson()
        {
            RoleFile();
            var related = new ABTestRelated();

            // The channel is still Official, so "Vivo" is not matched. The next two cases are a
            // closed test ("0") and text that is not JSON, and all three fall back to "a".
            Assert.Equal("a", related.analyticalData(Config("1", "Vivo", @"{""b"":""1""}"), ABTestRelated.abUseCajWebApi));
            Assert.Equal("a", related.analyticalData(Config("0", "Official", @"{""b"":""1""}"), ABTestRelated.abUseCajWebApi));
            Assert.Equal("a", related.analyticalData("{not json", ABTestRelated.abUseCajWebApi));
        }

        [Fact]
        public void ConfigeRoluTraffic_SplitsByWeight()
        {
            var related = new ABTestRelated();
            var half = Newtonsoft.Json.JsonConvert.DeserializeObject<ABTestModel>(@"{""ab_config"":[{""x"":""0.5""},{""y"":""0.5""}]}");

            // With weights of 0.5 each, the chance that 200 draws miss one role is 2 × 0.5^200,
            // which is negligible. Distinct and OrderBy make the check independent of the order in
            // which roles were drawn.
            var drawn = Enumerable.Range(0, 200).Select(_ => related.configRoleTraffic(half)).Distinct().OrderBy(r => r);
            Assert.Equal(new[] { "x", "y" }, drawn);
        }

        [Fact]
        public void DownloadFile_SavesTheConfigAndAppliesIt()
        {
            RoleFile();
            var related = new ABTestRelated();
            // The server answers every path with OnlyB. Disposing it at the end of the using block
            // ends the download before the file is checked.
            using (var server = new LocalHttpServer(path => Encoding.UTF8.GetBytes(OnlyB)))
            {
                related.DownloadFile(server.Url + "CAJReader_ABTest.json", ABTestRelated.locationPath);
            }

            Assert.Equal(OnlyB, File.ReadAllText(ABTestRelated.locationPath));
            Assert.Equal("b", ABTestAccountHelper.ABUseCajWebApi);
        }

        [Fact]
        public void GetUserRoleAndHeaderDic_UseTheRoleFileElseTheConfigBesideTheProgram()
        {
            string roleFile = RoleFile();

            // With the role file deleted, both the role lookup and the header give "a".
            Assert.Equal("a", ABTestRelated.GetUserRole(ABTestRelated.abUseCajWebApi));
            Assert.Equal("a", ABTestRelated.HeaderDic()["abUseCajWebApi"]);

            // Once "b" is stored, both the role lookup and the header report it, so the stored
            // role takes precedence over the config.
            File.WriteAllText(roleFile, "b");
            Assert.Equal("b", ABTestRelated.GetLocationABRole(ABTestRelated.abUseCajWebApi));
            Assert.Equal("b", ABTestRelated.HeaderDic()["abUseCajWebApi"]);
        }
    }
}
