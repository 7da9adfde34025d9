/*
 * Adds nothing to ObjectTrackerBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class ObjectTrackerBehaviour : ObjectTrackerBaseBehaviour
    {
    }
}
