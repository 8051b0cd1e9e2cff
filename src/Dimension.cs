namespace WeldaLio.Constants
{
    public enum Dimension
    {
        Minutes
    }
}
