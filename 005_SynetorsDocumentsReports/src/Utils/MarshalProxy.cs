/*
 * Forwards unmanaged memory calls to Marshal unchanged. Memory from AllocHGlobal is not garbage
 * collected and must be released with FreeHGlobal. The two Copy overloads move bytes out of and
 * into such a block.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Synetors.Documents.Reports.Utils
{
    /// <summary>
    /// Unmanaged memory through System.Runtime.InteropServices.Marshal.
    /// </summary>
    internal class MarshalProxy
    {
        internal static IntPtr AllocHGlobal(int cb)
        {
            return System.Runtime.InteropServices.Marshal.AllocHGlobal(cb);
        }

        internal static void Copy(IntPtr source, byte[] destination, int startIndex, int length)
        {
            System.Runtime.InteropServices.Marshal.Copy(source, destination, startIndex, length);
        }

        internal static void Copy(byte[] source, int startIndex, IntPtr destination, int length)
        {
            System.Runtime.InteropServices.Marshal.Copy(source, startIndex, destination, length);
        }

        internal static void FreeHGlobal(IntPtr hglobal)
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(hglobal);
        }

        /// <summary>
        /// Returns the size of the type as marshaled to unmanaged memory, which can differ from its
        /// managed size.
        /// </summary>
        internal static int SizeOf(Type t)
        {
            return System.Runtime.InteropServices.Marshal.SizeOf(t);
        }
    }
}
