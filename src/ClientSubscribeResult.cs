namespace WeldaLio.Constants
{
    public enum ClientSubscribeResult
    {
        Success,
        Failed
    }
}
