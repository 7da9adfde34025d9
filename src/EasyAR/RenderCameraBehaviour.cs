/*
 * Adds nothing to RenderCameraBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class RenderCameraBehaviour : RenderCameraBaseBehaviour
    {
    }
}
