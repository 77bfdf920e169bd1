namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 文件大小单位, 值为 1024 的幂次, 名称用于大小文本
    /// </summary>
    public enum FileSizeUnit
    {
        Bytes,
        KB,
        MB,
        GB,
        TB
    }
}
