/*
 * Two unbind result codes; UnbindResponseCodeConvert casts them by number to the local enum, so
 * their order matters.
 */
namespace WeldaLio.Bo.Core.Response
{
    public enum UnbindHardwareResponseCode
    {
        Ok,
        Failed
    }
}
