namespace WeldaLio.Bo
{
    /// <summary>
    /// Names the exchange. The post field and the envelope header both carry it.
    /// </summary>
    public enum RequestType
    {
        GetRemoteServices,
        Activation,
        Registration,
        Renewal,
        UnbindManyHardware,
        SubscribeToNews
    }
}
