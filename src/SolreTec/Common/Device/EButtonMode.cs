/*
 * The phase of a button event: None, Down or Up.
 */
namespace SolreTec.Common.Device
{
    public enum EButtonMode
    {
        None,
        Down,
        Up
    }
}
