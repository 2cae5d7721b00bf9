// Stand-in for Silverlight's System.Windows.AssemblyPart: one assembly of the application, named by
// its file name (Source). Load loads an assembly from the image that a stream holds. The parts that
// the stand-in Deployment lists are assemblies loaded already, and each one carries its Assembly.
using System.IO;
using System.Reflection;

namespace System.Windows
{
    public class AssemblyPart
    {
        public string Source { get; set; }

        /// <summary>
        /// The loaded assembly of the part, or null for a part that has to be loaded.
        /// </summary>
        internal Assembly Assembly { get; set; }

        public Assembly Load(Stream assemblyStream)
        {
            var image = new MemoryStream();
            assemblyStream.CopyTo(image);
            return Assembly.Load(image.ToArray());
        }
    }
}
