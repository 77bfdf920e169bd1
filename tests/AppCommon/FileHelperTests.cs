/*
 * Checks the file helper's unit conversions, in which each step between units is a factor of 1024.
 * Its text forms append the unit name to a number formatted as "0.00", unless another format is
 * passed. The expected strings are built with the same ToString calls, so they use the current
 * culture's decimal mark.
 */
using TorlaVex.AppCommon.Helpers;
using TorlaVex.AppCommon.Helpers.Impls;
using Xunit;

namespace GamesGraphicsMedia.Tests.AppCommon
{
    public class FileHelperTests
    {
        [Fact]
        public void SizesChangeUnitAndReadAsTextWithTheUnitName()
        {
            var files = new HelperFactory().Get<IFileHelper>();

            Assert.Equal(2048, files.ChangeFileSizeUnit(2, FileSizeUnit.MB, FileSizeUnit.KB));
            // The automatic choice turns 1536 KB into 1.5 MB. Below, 512 bytes stays in Bytes and
            // 1 << 30 bytes becomes 1 GB.
            Assert.Equal(1.5, files.ChangeFileSizeUnitAuto(1536, FileSizeUnit.KB, out var unit));
            Assert.Equal(FileSizeUnit.MB, unit);

            Assert.Equal(1.5.ToString("0.00") + "MB", files.FileSizeToString(1536, FileSizeUnit.KB, FileSizeUnit.MB));
            Assert.Equal(512.ToString("0.00") + "Bytes", files.FileSizeToStringAuto(512));
            Assert.Equal(1.ToString("0.0") + "GB", files.FileSizeToStringAuto(1 << 30, format: "0.0"));
        }
    }
}
