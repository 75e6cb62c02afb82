/*
 * Tests drive the program's resizer and project-updating entry points inside a throwaway game
 * folder that becomes the process's current directory, holding src/resources/800 and 400 image
 * trees, a src/bada.as flag file and a game.as2proj XML project. The constructor empties console
 * input and captures console output, and Dispose restores the starting directory. Helpers build
 * these fixtures and read back movie sizes and asset lists for comparison.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace png2helper.Tests
{
	public class ProgramTests : IDisposable
	{
		private readonly string _startDirectory = Environment.CurrentDirectory;
		private readonly StringWriter _console = new StringWriter();

		public ProgramTests()
		{
			// With empty input, any console read returns at once instead of waiting for a user.
			Console.SetIn(new StringReader(string.Empty));
			Console.SetOut(_console);
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = _startDirectory;
		}

		[Fact]
		public void RunResizer_SavesEvery800ImageAtHalfSizeIntoANew400()
		{
			NewGameFolder();
			var png = SaveImage(Res("800", "bg.png"), 80, 40, ImageFormat.Png);
			var jpg = SaveImage(Res("800", "menu", "btn.jpg"), 20, 10, ImageFormat.Jpeg);
			Directory.CreateDirectory(Res("400"));
			// This leftover file must be gone afterwards, so the run is expected to rebuild 400
			// rather than add to it.
			File.WriteAllText(Res("400", "stale.png"), "stale");

			Program.RunResizer();

			AssertImage(Res("400", "bg.png"), 40, 20, ImageFormat.Png);
			AssertImage(Res("400", "menu", "btn.jpg"), 10, 5, ImageFormat.Jpeg);
			// The 800 sources must stay byte-for-byte unchanged.
			Assert.Equal(png, File.ReadAllBytes(Res("800", "bg.png")));
			Assert.Equal(jpg, File.ReadAllBytes(Res("800", "menu", "btn.jpg")));
			Assert.False(File.Exists(Res("400", "stale.png")));
		}

		[Fact]
		public void AssetResources_PortraitSmallScreen_Gets240x400AndThe400Images()
		{
			NewGameFolder();
			// Both flags are true, so the 480x800 project is expected to become 240x400. The stale
			// 800 asset is expected to be replaced by the 400 images after the non-embedded font,
			// with bitmap=True only for the .bitmap.png name.
			WriteBada(true, true);
			SaveImage(Res("400", "bg.png"), 4, 4, ImageFormat.Png);
			SaveImage(Res("400", "menu", "btn.bitmap.png"), 4, 4, ImageFormat.Png);
			WriteProject(480, 800);

			Program.AssetResources();

			var project = XDocument.Load("game.as2proj");
			Assert.Equal("240", Movie(project, "width"));
			Assert.Equal("400", Movie(project, "height"));
			Assert.Equal(new[]
			{
				"path=lib\\font.swf",
				"embedded=1 bitmap=False path=" + Res("400", "bg.png"),
				"embedded=1 bitmap=True path=" + Res("400", "menu", "btn.bitmap.png")
			}, Assets(project));
		}

		[Fact]
		public void AssetResources_FollowsScreenAndResourcesFlags()
		{
			NewGameFolder();
			WriteBada(true, false);
			SaveImage(Res("800", "bg.png"), 4, 4, ImageFormat.Png);
			// With resources on but smallscreen off, a 400x240 project is expected to become
			// 800x480 and point at the 800 image.
			WriteProject(400, 240);
			Program.AssetResources();
			var landscape = XDocument.Load("game.as2proj");
			Assert.Equal("800", Movie(landscape, "width"));
			Assert.Equal("480", Movie(landscape, "height"));
			Assert.Equal(new[] { "path=lib\\font.swf", "embedded=1 bitmap=False path=" + Res("800", "bg.png") }, Assets(landscape));

			// With resources off, only the non-embedded font asset may remain.
			WriteBada(false, false);
			Program.AssetResources();
			Assert.Equal(new[] { "path=lib\\font.swf" }, Assets(XDocument.Load("game.as2proj")));

			// Without a project file, a message on the captured output is expected.
			File.Delete("game.as2proj");
			Program.AssetResources();
			Assert.Contains("No Project file found!", _console.ToString());
		}

		private static void NewGameFolder()
		{
			Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			Directory.CreateDirectory("src");
		}

		private static string Res(params string[] parts)
		{
			// Paths are relative to the current directory and use the platform separator, e.g.
			// Res("400","bg.png") gives src/resources/400/bg.png on Unix.
			return Path.Combine(new[] { "src", "resources" }.Concat(parts).ToArray());
		}

		private static byte[] SaveImage(string file, int width, int height, ImageFormat format)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			using (var image = new Bitmap(width, height))
			{
				image.Save(file, format);
			}
			// The bytes are returned so a test can later prove the file was left unchanged.
			return File.ReadAllBytes(file);
		}

		private static void AssertImage(string file, int width, int height, ImageFormat format)
		{
			using (var image = Image.FromFile(file))
			{
				Assert.Equal(new Size(width, height), image.Size);
				Assert.Equal(format, image.RawFormat);
			}
		}

		private static void WriteBada(bool resources, bool smallscreen)
		{
			// Doubled braces are literal braces under string.Format.
			File.WriteAllText(Path.Combine("src", "bada.as"), string.Format(
				"class bada\n{{\n\tpublic static var resources:Boolean = {0};\n\tpublic static var smallscreen:Boolean = {1};\n}}\n",
				resources ? "true" : "false", smallscreen ? "true" : "false"));
		}

		private static void WriteProject(int width, int height)
		{
			// Width and height sit on separate movie elements, which is the layout Movie reads.
			// The library holds a stale embedded 800 asset and a non-embedded font.
			new XDocument(new XElement("project",
				new XElement("output",
					new XElement("movie", new XAttribute("path", "bin\\game.swf")),
					new XElement("movie", new XAttribute("width", width)),
					new XElement("movie", new XAttribute("height", height))),
				new XElement("library",
					new XElement("asset", new XAttribute("path", "src\\resources\\800\\old.png"), new XAttribute("embedded", "1")),
					new XElement("asset", new XAttribute("path", "lib\\font.swf"))))).Save("game.as2proj");
		}

		private static string Movie(XDocument project, string attribute)
		{
			// Single throws unless exactly one movie element carries the attribute.
			return project.Root.Element("output").Elements("movie").Select(m => (string)m.Attribute(attribute)).Single(v => v != null);
		}

		private static string[] Assets(XDocument project)
		{
			// Each asset is flattened to its attributes in document order, so assertions also
			// check attribute order.
			return project.Root.Element("library").Elements("asset")
				.Select(a => string.Join(" ", a.Attributes().Select(x => x.Name + "=" + x.Value))).ToArray();
		}
	}
}
