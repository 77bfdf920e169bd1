/*
 * Player states; Stop is 0, so a default-initialized value means stopped.
 */
namespace FFmpegCSharp.Players
{
    public enum AudioPlayState
    {
        Stop = 0,
        Pause = 1,
        Play = 2
    }
}
