using System;
using System.Collections.Generic;
using System.IO;

namespace TorlaVex.AppCommon.Helpers.Impls
{
    public class FileHelper : IFileHelper
    {
        public bool TryDeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public IEnumerable<FileSystemInfo> GetFileSystemInfos(string directory)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            foreach (DirectoryInfo dir in dirInfo.GetDirectories())
            {
                yield return dir;
            }
            foreach (FileInfo file in dirInfo.GetFiles())
            {
                yield return file;
            }
        }

        // 文件大小转换
        public double ChangeFileSizeUnit(
            double size,
            FileSizeUnit sizeUnit,
            FileSizeUnit outputSizeUnit
        )
        {
            return size * Math.Pow(1024, (int)sizeUnit - (int)outputSizeUnit);
        }

        public double ChangeFileSizeUnitAuto(
            double size,
            FileSizeUnit sizeUnit,
            out FileSizeUnit outputSizeUnit
        )
        {
            outputSizeUnit = FileSizeUnit.Bytes;
            var bytes = ChangeFileSizeUnit(size, sizeUnit, FileSizeUnit.Bytes);
            var unitValues = Enum.GetValues(typeof(FileSizeUnit));
            Array.Reverse(unitValues);
            foreach (FileSizeUnit item in unitValues)
            {
                if (bytes >= Math.Pow(1024, (int)item))
                {
                    outputSizeUnit = item;
                    break;
                }
            }

            return ChangeFileSizeUnit(bytes, FileSizeUnit.Bytes, outputSizeUnit);
        }

        public string FileSizeToString(
            double size,
            FileSizeUnit sizeUnit,
            FileSizeUnit outputSizeUnit,
            string format = "0.00"
        )
        {
            var sizeText = ChangeFileSizeUnit(size, sizeUnit, outputSizeUnit).ToString(format);
            return $"{sizeText}{outputSizeUnit}";
        }

        public string FileSizeToStringAuto(
            double size,
            FileSizeUnit sizeUnit = FileSizeUnit.Bytes,
            string format = "0.00"
        )
        {
            var sizeText = ChangeFileSizeUnitAuto(size, sizeUnit, out var outputSizeUnit).ToString(
                format
            );
            return $"{sizeText}{outputSizeUnit}";
        }
    }
}
