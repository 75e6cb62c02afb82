/*
 * Depending on one key press, either writes half-size copies of the PNG and JPG images under
 * src/resources/800 into a mirrored src/resources/400 tree, or rewrites the first .as2proj file in
 * the working directory. The rewrite reads two flags from src/bada.as into static fields, then
 * uses them to choose the image folder, the output size and whether images are listed as embedded
 * assets.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace png2helper
{
	internal class Program
	{
		static void Main(string[] args)
		{
			Console.WriteLine("Action: \n\t1 - Prepair Resources \n\t2 - Prepair images for small device");
			// Only a digit key does anything: 2 runs the resizer, any other digit runs the project
			// rewrite, and a non-digit key exits without output.
			var act = Console.ReadKey();
			var actStr = char.ToLower(act.KeyChar).ToString();
			if (char.IsDigit(act.KeyChar))
			{
				var ac = Convert.ToInt32(actStr);
				switch (ac)
				{
					case 2:
						try
						{
							RunResizer();
						}
						catch(Exception ex)
						{
							// The console waits for a key so the error message stays visible.
							Console.WriteLine(ex.Message);
							Console.ReadKey();
						}
						break;
					default:
						try
						{
							AssetResources();
						}
						catch (Exception ex)
						{
							Console.WriteLine(ex.Message);
							Console.ReadKey();
						}
						break;
				}
			}
		}

		private static void RunConverter()
		{
			if (!File.Exists(Path.Combine(Environment.CurrentDirectory, "png2.exe"))) return;
			var pngs = DirectoryHelper.GetFiles(Environment.CurrentDirectory, "*.png");
			foreach (var p in pngs)
			{
				// The arguments are the .png path relative to the working directory, the same path
				// with .swf, then 0 95. Each run finishes before the next one starts.
				var filename = p.FullName.Replace(Environment.CurrentDirectory + "\\", string.Empty) + " ";
				filename += filename.Replace(".png", ".swf") + " 0 95";
				var process = System.Diagnostics.Process.Start("png2.exe", filename);
				process.WaitForExit();
			}
		}

		internal static void RunResizer()
		{
			// The 400 folder is deleted and recreated on each run, so everything in it comes from
			// the current 800 tree.
			var destFolder = Path.Combine(Environment.CurrentDirectory, "src", "resources", "400");
			if (Directory.Exists(destFolder))
			{
				Directory.Delete(destFolder, true);
			}
			Directory.CreateDirectory(destFolder);
			var imgsFolder = Path.Combine(Environment.CurrentDirectory, "src", "resources", "800");
			var imgs = DirectoryHelper.GetFiles(imgsFolder, new[] {"*.png", "*.jpg"});
			foreach (var i in imgs)
			{
				// Swapping the folder prefix keeps each image's subfolder under the new root, and
				// that subfolder must exist before saving.
				var destfile = i.FullName.Replace(imgsFolder, destFolder);
				var f = new FileInfo(destfile);
				if (!f.Directory.Exists)
				{
					f.Directory.Create();
				}
				ImageHelper.Resize(i.FullName, destfile);
			}
		}

		private static bool _embedd;
		private static bool _smallscreen;

		internal static void AssetResources()
		{
			if (!File.Exists(Path.Combine("src", "bada.as"))) return;
			var bada = File.ReadAllText(Path.Combine("src", "bada.as"));
			// Each flag is true only when its exact text occurs after the first character of
			// bada.as.
			_embedd = bada.IndexOf("resources:Boolean = true") > 0;
			_smallscreen = bada.IndexOf("smallscreen:Boolean = true") > 0;
			var resFolder = Path.Combine(Environment.CurrentDirectory, "src", "resources", _smallscreen ? "400" : "800");
			var imgs = DirectoryHelper.GetFiles(resFolder, new[] { "*.png", "*.jpg" });
			var files = Directory.GetFiles(Environment.CurrentDirectory, "*.as2proj");
			if (files.Length == 0)
			{
				Console.WriteLine("No Project file found!");
				Console.ReadLine();
				return;
			}
			var projFile = Path.GetFileName(files[0]);
			// projFile is a bare name resolved against the current directory, and the same file is
			// overwritten at the end.
			var root = XDocument.Load(projFile);

			var newDoc = new XDocument(new XDeclaration("1", "utf-8", string.Empty));
			var projectNode = new XElement("project");
			newDoc.Add(projectNode);
			newDoc.Root.SetAttributeValue("version", "2");

			foreach (var node in root.Root.Elements())
			{
				newDoc.Root.Add(new XComment("some comment"));
				if (node.Name == "output")
				{
					var width = 0;
					var height = 0;
					// If several children carry width or height, the last one read wins. A missing
					// value stays 0, so the layout then counts as portrait.
					foreach(var outputChild in  node.Elements())
					{
						if (outputChild.Attribute("width") != null)
						{
							width = Convert.ToInt32(outputChild.Attribute("width").Value);
						}
						if (outputChild.Attribute("height") != null)
						{
							height = Convert.ToInt32(outputChild.Attribute("height").Value);
						}
					}
					var isLandscape = width > height;
					foreach (var child in node.Elements())
					{
						var w = child.Attribute("width");
						var h = child.Attribute("height");
						if (w != null)
						{
							var wd = 0;
							if (int.TryParse(w.Value, out wd))
							{
								// Sizes are fixed: landscape becomes 800x480, or 400x240 on small
								// screens, and portrait swaps the two. A value that does not parse
								// is written as 0.
								if (isLandscape)
								{
									wd = _smallscreen ? 400 : 800;
								}
								else
								{
									wd = _smallscreen ? 240 : 480;
								}
							}
							child.SetAttributeValue("width", wd);
						}
						if (h != null)
						{
							var ht = 0;
							if (int.TryParse(h.Value, out ht))
							{
								if (isLandscape)
								{
									ht = _smallscreen ? 240 : 480;
								}
								else
								{
									ht = _smallscreen ? 400 : 800;
								}
							}
							child.SetAttributeValue("height", ht);
						}
					}
				}
				if (node.Name != "library")
				{
					newDoc.Root.Add(node);
					continue;
				}
				var libraryNode = new XElement("library");
				foreach (var assetNode in node.Elements())
				{
					// Assets already marked embedded are dropped. When _embedd is set, the current
					// image list takes their place.
					if (assetNode.Attribute("embedded") == null)
					{
						libraryNode.Add(assetNode);
					}
				}
				if (_embedd)
				{
					foreach (var i in imgs)
					{
						// Both sides are lowercased, so the working-directory prefix is stripped
						// whatever its case, and the stored path stays lowercase. For example,
						// src\resources\800\a.bitmap.png gets bitmap True.
						var file = i.FullName.ToLowerInvariant().Replace(Environment.CurrentDirectory.ToLowerInvariant() + Path.DirectorySeparatorChar, string.Empty);
						var assetNode = new XElement("asset");
						assetNode.SetAttributeValue("embedded", "1");
						assetNode.SetAttributeValue("bitmap", file.IndexOf(".bitmap.", StringComparison.OrdinalIgnoreCase) > -1 ? "True" : "False");
						assetNode.SetAttributeValue("path", file);
						libraryNode.Add(assetNode);
					}
				}
				newDoc.Root.Add(libraryNode);
			}

			newDoc.Save(projFile);
		}
	}
}
