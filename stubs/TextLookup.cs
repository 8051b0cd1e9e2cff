// Stand-in for the product's table of hidden strings, which is not part of this code. It decodes
// nothing and holds no text: every id gives an empty string.
internal static class TextLookup
{
    public static string Get(int id)
    {
        return string.Empty;
    }

    public static string nq(int id)
    {
        return string.Empty;
    }
}
