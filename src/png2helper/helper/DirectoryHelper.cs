/*
 * Recursively lists files under a folder, adding the folder's own matches before walking each
 * subfolder depth-first.
 */
using System.Collections.Generic;
using System.IO;

namespace png2helper
{
	public static class DirectoryHelper
	{

		public static List<FileInfo> GetFiles(string folder, string ext)
		{
			var source = new DirectoryInfo(folder);
			var files = new List<FileInfo>();
			files.AddRange(source.GetFiles(ext));
			foreach (var dir in source.GetDirectories())
			{
				files.AddRange(GetFiles(dir.FullName, ext));
			}
			return files;
		}

		/// <summary>
		/// The flag only controls the top level; subfolders are searched through the first
		/// overload, which always recurses.
		/// </summary>
		public static List<FileInfo> GetFiles(string folder, string ext, bool recursive)
		{
			var source = new DirectoryInfo(folder);
			var files = new List<FileInfo>();
			files.AddRange(source.GetFiles(ext));
			if (recursive)
				foreach (var dir in source.GetDirectories())
				{
					files.AddRange(GetFiles(dir.FullName, ext));
				}
			return files;
		}

		/// <summary>
		/// Each pattern is searched separately, so a file matching two patterns is listed twice.
		/// </summary>
		public static List<FileInfo> GetFiles(string folder, string[] exts)
		{
			var source = new DirectoryInfo(folder);
			var files = new List<FileInfo>();
			foreach (var ext in exts)
			{
				files.AddRange(source.GetFiles(ext));
			}
			foreach (var dir in source.GetDirectories())
			{
				files.AddRange(GetFiles(dir.FullName, exts));
			}
			return files;
		}

		/// <summary>
		/// Creates the file's parent folder if needed and returns the path unchanged, so the call
		/// can be nested.
		/// </summary>
		public static string EnsureDirectory(string filepath)
		{
			var file = new FileInfo(filepath);
			if (!file.Directory.Exists)
			{
				file.Directory.Create();
			}
			return filepath;
		}
	}
}
