/*
 * Adds nothing to RecorderBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class RecorderBehaviour : RecorderBaseBehaviour
    {
    }
}
