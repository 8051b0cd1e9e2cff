namespace WeldaLio.Constants
{
    public enum Dimension
    {
        Days,
        Hours,
        Minutes
    }
}
