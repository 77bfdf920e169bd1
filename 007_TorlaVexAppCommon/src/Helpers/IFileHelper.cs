/*
 * Contract for file helpers that delete a file without throwing, list a directory's entries, and
 * convert sizes between FileSizeUnit values, either to a given unit or to one picked
 * automatically, with text output formatted as "0.00" by default.
 */
using System.Collections.Generic;
using System.IO;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 文件操作和文件大小换算
    /// </summary>
    public interface IFileHelper : IHelper
    {
        bool TryDeleteFile(string filePath);

        IEnumerable<FileSystemInfo> GetFileSystemInfos(string directory);

        double ChangeFileSizeUnit(double size, FileSizeUnit sizeUnit, FileSizeUnit outputSizeUnit);

        double ChangeFileSizeUnitAuto(double size, FileSizeUnit sizeUnit, out FileSizeUnit outputSizeUnit);

        string FileSizeToString(double size, FileSizeUnit sizeUnit, FileSizeUnit outputSizeUnit, string format = "0.00");

        string FileSizeToStringAuto(double size, FileSizeUnit sizeUnit = FileSizeUnit.Bytes, string format = "0.00");
    }
}
