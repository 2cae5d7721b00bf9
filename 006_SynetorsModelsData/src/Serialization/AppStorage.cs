using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.IsolatedStorage;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
	/// Handles very simple file operations in isolated storage.
	/// </summary>
    public static class AppStorage
    {
		/// <summary>
		/// Returns contents of a file in isolated storage space, 
		/// or false if the file doesn't exist.
		/// </summary>
		/// <param name="path">File path to read the content of.</param>
		/// <param name="content">Content of the file if it exists.</param>
		/// <returns>Indicates wheter the file was read or not.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public static bool ReadFile(string path, out string content)
		{
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			{
				// A missing file returns false with content set to null instead of throwing, which
				// opening with FileMode.Open would do.
				if (store.FileExists(path))
				{
					using (var stream = new IsolatedStorageFileStream(path, FileMode.Open, store))
					{
						using (var reader = new StreamReader(stream))
						{
							content = reader.ReadToEnd();
							return true;
						}
					}
				}
			}

			content = null;
			return false;
		}

		/// <summary>
		/// Writes the content into a file in isolated storage space.
		/// </summary>
		/// <param name="path">File path to write the content into.</param>
		/// <param name="content">Content to write into the file.</param>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public static void SaveFile(string path, string content)
		{
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			{
				// An existing file is opened with Create, which truncates it, so no bytes of a
				// longer old file remain after the new content.
				using (var stream = new IsolatedStorageFileStream(path, store.FileExists(path) ? FileMode.Create : FileMode.CreateNew, store))
				{
					using (var writer = new StreamWriter(stream))
					{
						writer.Write(content);
						// Close flushes the writer. The enclosing using blocks then dispose the
						// writer and stream again, which is what the CA2202 suppression covers.
						writer.Close();
					}
				}
			}
		}
	}
}
