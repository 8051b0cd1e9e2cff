/*
 * The three protection schemes that a project's options can name.
 */
namespace WeldaLio.Bo
{
    public enum ProtectionScheme
    {
        Offline,
        SemiOnline,
        ControlUpdate
    }
}
