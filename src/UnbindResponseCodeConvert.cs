using WeldaLio.Bo.Core.Local;
using WeldaLio.Bo.Core.Response;

internal static class UnbindResponseCodeConvert
{
    /// <summary>
    /// The two enums have the same members in the same order.
    /// </summary>
    public static LocalUnbindHardwareResponseCode ToLocal(UnbindHardwareResponseCode responseCode)
    {
        return (LocalUnbindHardwareResponseCode)responseCode;
    }
}
