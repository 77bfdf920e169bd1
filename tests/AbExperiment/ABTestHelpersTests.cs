/*
 * Tests the A/B experiment helper against a fixed experiment config served from a local HTTP
 * listener. The helper's private static config address is pointed at that listener by reflection,
 * and then Initialize is awaited before any group is requested. The tests then ask for a group as
 * a new or an old user. A drawn or reused group is stored as a string value under the current
 * user's ABTest registry key, and the assertions read that value back. The helper keeps its
 * address, loaded config and initialized flag in statics, so every test that draws a group
 * reinitializes first.
 */
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using TorlaVex.AbExperiment;
using TorlaVex.AbExperiment.ExperimentEnum;
using Xunit;

namespace GamesGraphicsMedia.Tests.AbExperiment
{
    public class ABTestHelpersTests
    {
        private const string RegPath = @"HKEY_CURRENT_USER\Software\TorlaVex\AudioClips\ABTest";

        /// <summary>
        /// The config holds three experiments. FormatABTestGroup is open with weight 0 for FreeA
        /// and 1 for FreeB, so a weighted draw can only give FreeB. ClosedTest is closed.
        /// UnknownGroupTest is open, but its only group is NoSuchGroup.
        /// </summary>
        private const string Config = @"{""ABGroups"":[
            {""ABTestName"":""FormatABTestGroup"",""IsOpen"":1,""Weights"":[{""ABGroupName"":""FreeA"",""Weight"":0},{""ABGroupName"":""FreeB"",""Weight"":1}]},
            {""ABTestName"":""ClosedTest"",""IsOpen"":0,""Weights"":[{""ABGroupName"":""FreeB"",""Weight"":1}]},
            {""ABTestName"":""UnknownGroupTest"",""IsOpen"":1,""Weights"":[{""ABGroupName"":""NoSuchGroup"",""Weight"":1}]}]}";

        /// <summary>
        /// Deleting the named values makes those experiments look unassigned to this user, so a
        /// group is drawn instead of a stored one being reused. DeleteValue with false ignores a
        /// value that isn't there, and CreateSubKey opens the key or creates it. The listener
        /// answers every path with the config and is disposed once Initialize returns, so the
        /// config must be fetched within that await.
        /// </summary>
        private static async Task InitializeFromLocalServer(params string[] clearedTests)
        {
            foreach (var name in clearedTests)
                Registry.CurrentUser.CreateSubKey(@"Software\TorlaVex\AudioClips\ABTest").DeleteValue(name, false);
            using (var server = new LocalHttpServer(path => Encoding.UTF8.GetBytes(Config)))
            {
                // urlPath is private and static, so setting it on null sends every later
                // Initialize to this listener's ab.json.
                typeof(ABTestHelpers).GetField("urlPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, server.Url + "ab.json");
                await ABTestHelpers.Initialize();
            }
        }

        [Fact]
        public async Task NewUserGetRoleGroup_DrawsByWeightAndWritesTheGroupToTheRegistry()
        {
            await InitializeFromLocalServer(nameof(FormatABTestGroup));

            Assert.Equal(nameof(FormatABTestGroup), ABTestHelpers.aBGroup.ABTestName);
            // The new-user call, with true as its flag, draws by weight; weights 0 and 1 leave
            // FreeB as the only possible result.
            Assert.Equal(FormatABTestGroup.FreeB, ABTestHelpers.NewUserGetRoleGroup<FormatABTestGroup>(nameof(FormatABTestGroup), true));
            Assert.Equal("FreeB", Registry.GetValue(RegPath, nameof(FormatABTestGroup), null));
        }

        [Fact]
        public async Task EachExperimentOnlyDrawsForItsOwnKindOfUser()
        {
            await InitializeFromLocalServer(nameof(FormatABTestGroup), "ClosedTest");

            // With false, the old-user call draws by weight and gets FreeB.
            Assert.Equal(FormatABTestGroup.FreeB, ABTestHelpers.OldUserGetRoleGroup<FormatABTestGroup>(nameof(FormatABTestGroup), false));
            // ClosedTest is closed, so nothing is drawn: the call returns FreeA and writes no
            // registry value.
            Assert.Equal(FormatABTestGroup.FreeA, ABTestHelpers.OldUserGetRoleGroup<FormatABTestGroup>("ClosedTest", false));
            Assert.Null(Registry.GetValue(RegPath, "ClosedTest", null));

            // Reinitializing clears the value the last draw may have written, so the next call
            // sees an unassigned user again.
            await InitializeFromLocalServer(nameof(FormatABTestGroup));
            // With true, the old-user call doesn't draw. It returns FreeA even though FreeA's
            // weight is 0, and stores FreeA so the user keeps that group.
            Assert.Equal(FormatABTestGroup.FreeA, ABTestHelpers.OldUserGetRoleGroup<FormatABTestGroup>(nameof(FormatABTestGroup), true));
            Assert.Equal("FreeA", Registry.GetValue(RegPath, nameof(FormatABTestGroup), null));
        }

        [Fact]
        public async Task StoredGroupIsReusedAndAnUnknownGroupGivesTheDefault()
        {
            await InitializeFromLocalServer("UnknownGroupTest");
            // FreeA is written directly, and its weight of 0 means a draw could never produce it.
            // Getting FreeA back therefore shows the stored value is read instead of drawn.
            Registry.SetValue(RegPath, nameof(FormatABTestGroup), "FreeA");

            Assert.Equal(FormatABTestGroup.FreeA, ABTestHelpers.NewUserGetRoleGroup<FormatABTestGroup>(nameof(FormatABTestGroup), true));
            // The only group UnknownGroupTest can draw is NoSuchGroup. That name is stored as
            // drawn, while the call itself returns FreeA.
            Assert.Equal(FormatABTestGroup.FreeA, ABTestHelpers.NewUserGetRoleGroup<FormatABTestGroup>("UnknownGroupTest", true));
            Assert.Equal("NoSuchGroup", Registry.GetValue(RegPath, "UnknownGroupTest", null));
        }

        [Fact]
        public void CallingBeforeInitializeThrows()
        {
            // IsInitialize is a private static flag. Once it is false, both getters must throw
            // exactly Exception; Assert.Throws rejects subclasses. The flag stays false until some
            // test awaits Initialize again.
            var flag = typeof(ABTestHelpers).GetField("IsInitialize", BindingFlags.NonPublic | BindingFlags.Static);
            flag.SetValue(null, false);

            Assert.Throws<Exception>(() => ABTestHelpers.NewUserGetRoleGroup<FormatABTestGroup>("AnyTest", true));
            Assert.Throws<Exception>(() => ABTestHelpers.OldUserGetRoleGroup<FormatABTestGroup>("AnyTest", false));
        }
    }
}
