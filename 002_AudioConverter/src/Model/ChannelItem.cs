/*
 * A choice shown by its name, with the value it stands for.
 */
namespace AudioConverter.Model
{
    /// <summary>
    /// 声道选项
    /// </summary>
    public class ChannelItem
    {
        public ChannelItem(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public int Value { get; }
    }
}
