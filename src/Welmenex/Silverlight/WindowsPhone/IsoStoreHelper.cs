using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Welmenex.Silverlight.WindowsPhone
{
	///<summary>
	/// Helper for read and write isolated storage.
	///</summary>
	///<remarks>Due to limited 4MB quota for Windows Phone 7 isolated storage, wrap persistent data handling to your need, i.e. serialize data on SuspendCallback.</remarks>
	public static class IsoStoreHelper
	{
		/// <summary>
		/// Loads the specified data from isolated storage.
		/// </summary>
		/// <param name="path">The path.</param>		
		/// <returns>The loaded data.</returns>
		/// <example>
		/// <code>
		/// var buffer = IsoStoreHelper.Load(@"images\saved\foo.jpg");
		/// if (buffer != null)
		/// 	SetSource(buffer, "jpg");
		/// </code>
		/// </example>
		public static byte[] Load(string path)
		{
			try
			{
				// LoadFromStream returns null for a missing file; Read on it throws and is caught,
				// so the result is null.
				using (var stream = LoadFromStream(path))
				{
					// Copies in 16 KB chunks until Read returns 0.
					var buffer = new byte[16384];
					using (var memoryStream = new MemoryStream())
					{
						int read;
						while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
						{
							memoryStream.Write(buffer, 0, read);
						}
						return memoryStream.ToArray();
					}
				}
			}
			catch (Exception)
			{

			}
			// Null means missing or unreadable; an existing empty file gives an empty array
			// instead.
			return null;
		}

		/// <summary>
		/// Loads the specified data from isolated storage.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns>The loaded data.</returns>
		/// <example>
		/// <code>
		/// var buffer = IsoStoreHelper.Load(@"images\saved\foo.jpg");
		/// if (buffer != null)
		/// 	SetSource(buffer, "jpg");
		/// </code>
		/// </example>
		public static Stream LoadFromStream(string path)
		{
			// The store is disposed here while the returned stream stays open; the caller owns and
			// must dispose the stream.
			try
			{
				//Fetch image from IsolatedStorage
				using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (iso.FileExists(path))
						return iso.OpenFile(path, FileMode.Open, FileAccess.Read);
				}
			}
			catch (Exception)
			{
			}
			return null;
		}


		/// <summary>
		/// Determines whether the specified data exists in isolated storage.
		/// </summary>
		/// <param name="path">The path.</param>		
		/// <returns>
		/// 	<c>true</c> if it exists; otherwise, <c>false</c>.
		/// </returns>
		/// <example>
		/// <code>
		/// if (IsoStoreHelper.Exists(@"images\saved\foo.jpg"))
		/// 	//Do something
		/// </code>
		/// </example>
		public static bool Exists(string path)
		{
			try
			{
				using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (iso.FileExists(path))
						return true;
				}
			}
			catch (Exception)
			{ }
			return false;
		}

		/// <summary>
		/// Saves the specified data into isolated storage.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="path">The path.</param>		
		/// <returns>True if saved; other false.</returns>
		public static bool Save(byte[] data, string path)
		{
			// Empty or null data is refused, so an empty file is never written by this method.
			if (data == null || data.Length == 0)
				return false;

			try
			{
				using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					// FileMode.Create truncates an existing file.
					using (var stream = iso.OpenFile(path, FileMode.Create, FileAccess.Write))
					{
						stream.Write(data, 0, data.Length);
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Deletes a directory from isolated storage.
		/// </summary>
		/// <param name="path">The path.</param>
		public static void DeleteDirectory(string path)
		{
			try
			{
				using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (iso.DirectoryExists(path))
					{
						//First delete all files
						var wildcard = Path.Combine(path, "*");
						// Only files directly inside are removed; a subdirectory makes
						// DeleteDirectory throw, which is swallowed and leaves the directory in
						// place.
						var fileNames = iso.GetFileNames(wildcard);
						foreach (var fileName in fileNames)
						{
							var file = Path.Combine(path, fileName);
							iso.DeleteFile(file);
						}

						//Then delete the directory itself
						iso.DeleteDirectory(path);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Deletes a file from isolated storage.
		/// </summary>
		/// <param name="path">The path.</param>
		public static void DeleteFile(string path)
		{
			try
			{
				using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (iso.FileExists(path))
					{
						iso.DeleteFile(path);
					}
				}
			}
			catch (Exception)
			{

			}
		}
	}
}
