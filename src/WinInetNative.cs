/*
 * Declares the WinInet InternetQueryOptionA import and an option struct whose option is stored as
 * int but read and set through the InternetOption enum.
 */
using System;
using System.Runtime.InteropServices;

internal sealed partial class WinInetNative
{
    /// <summary>
    /// bufferLength goes by reference, and SetLastError lets callers read the failure code with
    /// Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("wininet.dll", EntryPoint = "InternetQueryOptionA", SetLastError = true)]
    public static extern bool QueryInternetOption(IntPtr internetHandle, int option, IntPtr buffer, ref int bufferLength);

    public struct InternetOptionInfo
    {
        private int _option;
        public IntPtr buffer;
        public IntPtr bufferLength;

        public InternetOption GetOption()
        {
            return (InternetOption)_option;
        }

        public void SetOption(InternetOption option)
        {
            _option = (int)option;
        }
    }
}
