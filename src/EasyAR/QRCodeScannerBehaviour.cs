/*
 * Adds nothing to QRCodeScannerBaseBehaviour; it is the concrete component scenes attach.
 */
namespace EasyAR
{
    public class QRCodeScannerBehaviour : QRCodeScannerBaseBehaviour
    {
    }
}
