// Stand-in for the EasyAR SDK's remaining base components (no AR engine here, so nothing is tracked,
// recognised, recorded or rendered): the bases of src/EasyAR's concrete behaviours.
using UnityEngine;

namespace EasyAR
{
    public class ImageTargetBaseBehaviour : MonoBehaviour
    {
        // Whether tracking would show and hide the target's object; plain state here.
        public bool GameObjectActiveControl = true;
    }

    public class ARSceneBaseBehaviour : MonoBehaviour { }
    public class ARSceneTrackerBaseBehaviour : MonoBehaviour { }
    public class CloudRecognizerBaseBehaviour : MonoBehaviour { }
    public class ImageTrackerBaseBehaviour : MonoBehaviour { }
    public class ObjectTargetBaseBehaviour : MonoBehaviour { }
    public class ObjectTrackerBaseBehaviour : MonoBehaviour { }
    public class QRCodeScannerBaseBehaviour : MonoBehaviour { }
    public class RealityPlaneBaseBehaviour : MonoBehaviour { }
    public class RecorderBaseBehaviour : MonoBehaviour { }
    public class RenderCameraBaseBehaviour : MonoBehaviour { }
    public class VideoPlayerBaseBehaviour : MonoBehaviour { }
}
