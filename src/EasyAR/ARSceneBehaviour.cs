/*
 * Adds nothing to ARSceneBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class ARSceneBehaviour : ARSceneBaseBehaviour
    {
    }
}
