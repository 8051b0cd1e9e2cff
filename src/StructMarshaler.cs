/*
 * Converts between structs and their marshaled byte layout by copying through a temporary
 * unmanaged buffer of Marshal.SizeOf bytes.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Convert objects to byte and vice versa
/// </summary>
internal sealed class StructMarshaler
{
    public static object StructFromBytes(byte[] arr, Type objType)
    {
        int size = Marshal.SizeOf(objType);
        // An array shorter than the struct gives null, and extra trailing bytes are ignored.
        if (size > arr.Length)
        {
            return null;
        }

        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.Copy(arr, 0, ptr, size);
        object obj = Marshal.PtrToStructure(ptr, objType);
        Marshal.FreeHGlobal(ptr);
        return obj;
    }

    public static byte[] StructToBytes(object toConvert)
    {
        int rawsize = Marshal.SizeOf(toConvert);
        IntPtr buffer = Marshal.AllocHGlobal(rawsize);
        // false, because the buffer is freshly allocated and holds no earlier structure to
        // release.
        Marshal.StructureToPtr(toConvert, buffer, false);
        byte[] rawData = new byte[rawsize];
        Marshal.Copy(buffer, rawData, 0, rawsize);
        Marshal.FreeHGlobal(buffer);
        return rawData;
    }
}
