/// <summary>
/// Compares two arrays by reference first, then by length and element-wise object.Equals, so two
/// nulls are equal and a single null never matches.
/// </summary>
internal sealed class ArrayUtils
{
    /// <summary>
    /// Compare two arrays element by element
    /// </summary>
    public static bool ArrayEquals<T>(T[] first, T[] second)
    {
        if (first == second) return true;
        if (first == null || second == null) return false;
        if (first.Length != second.Length) return false;
        for (int i = 0; i < first.Length; i++)
        {
            if (!object.Equals(first[i], second[i])) return false;
        }
        return true;
    }
}
