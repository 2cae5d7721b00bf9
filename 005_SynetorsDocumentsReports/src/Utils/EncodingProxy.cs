/*
 * Answers encoding requests with fixed values: ASCII and every code page yield UTF-8, which gives
 * the same bytes as ASCII for characters below 128, and CodePage reports 0.
 */
using System.Text;

namespace Synetors.Documents.Reports.Utils
{
    internal static class EncodingProxy
    {
        internal static int CodePage(Encoding en)
        {
            return 0;
        }

        internal static Encoding ASCII
        {
            get
            {
                return Encoding.UTF8;
            }
        }

        internal static Encoding GetEncoding(int codePage)
        {
            return Encoding.UTF8;
        }
    }
}
