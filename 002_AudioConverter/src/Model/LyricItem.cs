/*
 * A choice shown by its name, with the value it stands for.
 */
namespace AudioConverter.Model
{
    /// <summary>
    /// 歌词格式选项
    /// </summary>
    public class LyricItem
    {
        public LyricItem(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public int Value { get; }
    }
}
