using System.IO;

namespace Synetors.Documents.Reports.XPS
{
    internal class FontFactory
    {
        public static Font CreateFont(int index, int relationId, Graphics.Font font)
        {
            // Without embedded data, the installed font that stands for the name and style (the
            // Silverlight build could only read its one Verdana resource).
            return new Font(index, relationId, font.ToStream());
        }
    }
}
