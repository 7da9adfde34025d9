/*
 * Adds nothing to ObjectTargetBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class ObjectTargetBehaviour : ObjectTargetBaseBehaviour
    {
    }
}
