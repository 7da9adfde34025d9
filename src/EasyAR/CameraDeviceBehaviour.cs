/*
 * Adds nothing to CameraDeviceBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class CameraDeviceBehaviour : CameraDeviceBaseBehaviour
    {
    }
}
