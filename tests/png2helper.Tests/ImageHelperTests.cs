/*
 * Checks that ImageHelper.Resize halves an 8-bit indexed PNG and writes the result as a PNG,
 * working inside a fresh random temp folder.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace png2helper.Tests
{
	public class ImageHelperTests
	{
		[Fact]
		public void Resize_IndexedPng_IsSavedAtHalfSizeAsPng()
		{
			var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			var source = Path.Combine(folder, "indexed.png");
			var destination = Path.Combine(folder, "half.png");
			using (var indexed = new Bitmap(64, 32, PixelFormat.Format8bppIndexed))
			{
				indexed.Save(source, ImageFormat.Png);
			}
			// Reloading the saved source confirms it kept its indexed format, so the resize really
			// starts from an indexed image.
			using (var check = Image.FromFile(source))
			{
				Assert.Equal(PixelFormat.Format8bppIndexed, check.PixelFormat);
			}

			ImageHelper.Resize(source, destination);

			using (var resized = Image.FromFile(destination))
			{
				// 64x32 halved gives 32x16.
				Assert.Equal(new Size(32, 16), resized.Size);
				Assert.Equal(ImageFormat.Png, resized.RawFormat);
			}
		}
	}
}
