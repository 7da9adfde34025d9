/*
 * Adds nothing to ARCameraBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class ARCameraBehaviour : ARCameraBaseBehaviour
    {
    }
}
