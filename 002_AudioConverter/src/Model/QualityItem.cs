/*
 * A choice shown by its name, with the value it stands for.
 */
namespace AudioConverter.Model
{
    /// <summary>
    /// 音质（比特率）选项
    /// </summary>
    public class QualityItem
    {
        public QualityItem(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public int Value { get; }
    }
}
