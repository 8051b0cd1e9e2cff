namespace WeldaLio.Bo.Core.Local
{
    /// <summary>
    /// Same members in the same order as UnbindHardwareResponseCode.
    /// </summary>
    public enum LocalUnbindHardwareResponseCode
    {
        Ok,
        Failed
    }
}
