using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace png2helper
{
	public static class ImageHelper
	{

		/// <summary>
		/// Resize the file at the given path to half of the original size
		/// </summary>
		/// <param name="file">the file path</param>
		/// <param name="destinationFile">the file path to save</param>
		public static void Resize(string file, string destinationFile)
		{
			using (var fullSizeImg = Image.FromFile(file))
			{
				// Both sides are halved and truncated, e.g. 801x600 becomes 400x300.
				var newWidth = (int) (fullSizeImg.Width*0.5);
				var newHeight = (int) (fullSizeImg.Height*0.5);

				var format = fullSizeImg.PixelFormat;
				// Graphics cannot draw onto indexed formats, so those are drawn as 24-bit RGB
				// instead.
				if (format.ToString().Contains("Indexed"))
				{
					format = PixelFormat.Format24bppRgb;
				}
				using (var resizedImg= new Bitmap(newWidth, newHeight, format))
				{
					using (var gr = Graphics.FromImage(resizedImg))
					{
						gr.CompositingQuality = CompositingQuality.Default;
						gr.SmoothingMode = SmoothingMode.AntiAlias;
						gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
						gr.DrawImage(fullSizeImg, new Rectangle(0, 0, newWidth, newHeight));

						// The output keeps the source encoding whatever extension the destination
						// has.
						resizedImg.Save(destinationFile, fullSizeImg.RawFormat);
					}
				}
			}
			
		}
	}
}
