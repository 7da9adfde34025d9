/*
 * Adds nothing to VideoPlayerBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class VideoPlayerBehaviour : VideoPlayerBaseBehaviour
    {
    }
}
