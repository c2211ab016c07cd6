/*
 * The input codes that OnPlayerInputEvent carries.
 */
namespace SolreTec.Common.Device
{
    public enum ECustomInputCode
    {
        LeftButton,
        RightButton,
        DoubleButton
    }
}
