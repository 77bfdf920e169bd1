using Microsoft.Win32;
using TorlaVex.AbExperiment;
using TorlaVex.AbExperiment.ExperimentEnum;
using Xunit;

namespace GamesGraphicsMedia.Tests.AbExperiment
{
    public class ABTestHelpersTests
    {
        private const string RegPath = @"HKEY_CURRENT_USER\Software\TorlaVex\AudioClips\ABTest";

        [Fact]
        public async System.Threading.Tasks.Task NewUserGetRoleGroup_WritesTheGroupToTheRegistry()
        {
            await ABTestHelpers.Initialize();
            var group = ABTestHelpers.NewUserGetRoleGroup<FormatABTestGroup>("RegistryRoundTrip", true);

            Assert.Equal(group.ToString(), Registry.GetValue(RegPath, "RegistryRoundTrip", null));
        }
    }
}
