using System;

internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        return 0;
    }
}
