using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Synetors.Reports
{
	/// <summary>
	/// Class which provides a way to access embedded resources.
	/// </summary>
	internal static class ResourceHelper
	{
		/// <summary>
		/// Returns a specified resource.
		/// </summary>
		/// <param name="parentNamespace">Namespace of the resource.</param>
		/// <param name="name">Name of the resource.</param>
		/// <returns>Returns string with the content of the resource.</returns>
		public static String GetResource(Type parentNamespace, String name)
		{
			// The StreamReader disposes the resource stream when reading finishes.
			return (string)GetResourceInternal(parentNamespace, name, resource =>
			{
				using (StreamReader reader = new StreamReader(resource))
				{
					return reader.ReadToEnd();
				}
			});
		}

        /// <summary>
        /// Returns a specified resource as byte array.
        /// </summary>
        /// <param name="parentNamespace">Namespace of the resource.</param>
        /// <param name="name">Name of the resource.</param>
        /// <returns>Returns byte array with the content of the resource.</returns>
        public static Byte[] GetBinaryResource(Type parentNamespace, String name)
        {
            return (byte[])GetResourceInternal(parentNamespace, name, resource =>
            {
                using (var reader = new BinaryReader(resource))
                {
                    // The whole stream is read in one call, which relies on the stream reporting
                    // its Length and on that length fitting in an int.
                    return reader.ReadBytes((int)resource.Length);
                }
            });
        }

	    private static object GetResourceInternal(Type parentNamespace, string name, Func<Stream, Object> readAction)
	    {
			// The full name is the type's namespace plus the resource name; for example, namespace
			// "A.B" and name "x.txt" give "A.B.x.txt".
			var resourceName = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", parentNamespace.Namespace, name);
			var resource = parentNamespace.Assembly.GetManifestResourceStream(resourceName);
			if (resource != null)
			{
				return readAction(resource);
			}

            // A missing resource always throws rather than returning null.
            throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, "Resource '{0}' not found.", resourceName));
		}
	}
}
