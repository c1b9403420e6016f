/*
 * Small interop helpers: the native library name used by DllImport declarations, a delegate that
 * returns its string argument as is, and pointer offset arithmetic.
 */
using System;

namespace welvabex
{
    public class LyUtils
    {
        internal delegate string CreateStringDelegate(string str);

        internal static CreateStringDelegate createStringDelegate =
            new CreateStringDelegate(CreateString);

        public const string WELVABEX_LIB = "welvabex";

        private static string CreateString(string cString)
        {
            return cString;
        }

        [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
        internal static IntPtr IntPtrOffset(IntPtr pbase, int offset)
        {
            // Adds the offset with 32-bit arithmetic when pointers are 4 bytes, and with 64-bit
            // arithmetic otherwise.
            if (4 == IntPtr.Size)
                return new IntPtr(pbase.ToInt32() + offset);
            else
                return new IntPtr(pbase.ToInt64() + offset);
        }
    }
}
