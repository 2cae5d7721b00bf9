/*
 * Exposes a Fail method taking a message; its body is empty, so calls do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Synetors.Documents.Reports.Utils
{
    internal class DebugProxy
    {
        internal static void Fail(string message)
        {
        }
    }
}
