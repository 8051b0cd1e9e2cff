/*
 * Platform kinds; the stores take one to locate the product folder.
 */
namespace WeldaLio.Bo
{
    public enum PlatformType
    {
        WindowsDesktop,
        WindowsUser,
        WindowsU3
    }
}
