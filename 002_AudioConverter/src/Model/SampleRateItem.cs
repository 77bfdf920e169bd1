/*
 * A choice shown by its name, with the value it stands for.
 */
namespace AudioConverter.Model
{
    /// <summary>
    /// 采样率选项
    /// </summary>
    public class SampleRateItem
    {
        public SampleRateItem(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public int Value { get; }
    }
}
