using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Synetors.Documents.Reports.Utils
{
    /// <summary>
    /// Unmanaged memory is unavailable here. Every member throws NotSupportedException.
    /// </summary>
    internal class MarshalProxy
    {
        internal static IntPtr AllocHGlobal(int cb)
        {
            throw new NotSupportedException("Silverlight incompatible");
        }

        internal static void Copy(IntPtr source, byte[] destination, int startIndex, int length)
        {
            throw new NotSupportedException("Silverlight incompatible");
        }

        internal static void Copy(byte[] source, int startIndex, IntPtr destination, int length)
        {
            throw new NotSupportedException("Silverlight incompatible");
        }

        internal static void FreeHGlobal(IntPtr hglobal)
        {
            throw new NotSupportedException("Silverlight incompatible");
        }

        internal static int SizeOf(Type t)
        {
            throw new NotSupportedException("Silverlight incompatible");
        }
    }
}
