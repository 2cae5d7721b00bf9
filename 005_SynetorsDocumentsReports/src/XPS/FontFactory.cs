using System.IO;
using Synetors.Documents.Reports.Utils;

namespace Synetors.Documents.Reports.XPS
{
    internal class FontFactory
    {
        public static Font CreateFont(int index, int relationId, Graphics.Font font)
        {
            // Without embedded font data, the "Verdana.bin" resource is always used, whatever font
            // name was asked for.
            if (font.Data == null)
            {
                if (font.Name != "Verdana")
                    System.Console.WriteLine("WARNING!: The only supported font for XPS format in Silverlight is Verdana");
                Stream verdana = Utilities.FromNameInternal("Verdana.bin").Stream;
                if (verdana !=  null)
                {
                    // The resource is copied byte by byte into a MemoryStream the XPS font owns.
                    // The copy ends with its position at the end.
                    MemoryStream ms = new MemoryStream();
                    int readByte;
                    while ((readByte = verdana.ReadByte()) >= 0)
                    {
                        ms.WriteByte((byte)readByte);
                    }
                    return new Font(index, relationId, ms); 
                }
                
            }
            else
                return new Font(index, relationId, font.ToStream());
            
            // Reached only when the Verdana resource stream is null.
            return null;
        }
    }
}
