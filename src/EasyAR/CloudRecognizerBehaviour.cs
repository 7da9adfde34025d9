/*
 * Adds nothing to CloudRecognizerBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class CloudRecognizerBehaviour : CloudRecognizerBaseBehaviour
    {
    }
}
