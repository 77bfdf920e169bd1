/*
 * Holds the tag text values that _WriteMetadata writes into an encoded file's metadata.
 */
namespace FFmpegCSharp.Codec
{
    public class AudioInfoItem
    {
        public string Title { get; set; }

        public string Artist { get; set; }

        public string Collection { get; set; }

        public string Time { get; set; }

        public string Genre { get; set; }
    }
}
