/*
 * Adds nothing to RealityPlaneBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class RealityPlaneBehaviour : RealityPlaneBaseBehaviour
    {
    }
}
