/*
 * Writes and reads values as JSON files named by key in Cfg.PathInfoFolderUnique.
 */
using System.IO;
using System.Text.Json;
using org.ElvoMex.Core;

namespace org.ElvoMex.Tools.Internal
{
	/// <summary>
	/// Keeps each key as a small JSON file in the unique info folder.
	/// </summary>
	public static class DataSaver
	{
		public static string CombineEndPoint(string folder, string name) => Path.Combine(folder, name);

		/// <summary>
		/// IsExists and Remove take full paths, while Save and Load take only a key.
		/// </summary>
		public static bool IsExists(string path) => File.Exists(path);

		public static void Remove(string path) => File.Delete(path);

		public static void Save<T>(T value, string key)
		{
			Directory.CreateDirectory(Cfg.PathInfoFolderUnique);
			File.WriteAllText(CombineEndPoint(Cfg.PathInfoFolderUnique, key), JsonSerializer.Serialize(value));
		}

		public static T Load<T>(string key)
		{
			var path = CombineEndPoint(Cfg.PathInfoFolderUnique, key);
			// A key with no file gives default(T), such as null for a class or 0 for a long.
			return IsExists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : default;
		}
	}
}
