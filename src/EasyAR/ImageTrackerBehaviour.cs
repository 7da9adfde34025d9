/*
 * Adds nothing to ImageTrackerBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class ImageTrackerBehaviour : ImageTrackerBaseBehaviour
    {
    }
}
