/*
 * Adds nothing to ImageTargetBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class ImageTargetBehaviour : ImageTargetBaseBehaviour
    {
    }
}
