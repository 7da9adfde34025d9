/*
 * Adds nothing to ARSceneTrackerBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class ARSceneTrackerBehaviour : ARSceneTrackerBaseBehaviour
    {
    }
}
