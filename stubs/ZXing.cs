// Stand-in for the Unity build of ZXing (ZXing.BarcodeReader): hands Color32 frames to ZXing.Net.
using UnityEngine;

namespace ZXing
{
	public class BarcodeReader : BarcodeReaderGeneric
	{
		public Result Decode(Color32[] pixels, int width, int height)
		{
			var bytes = new byte[width * height * 4];
			for (int i = 0; i < width * height; i++)
			{
				bytes[i * 4] = pixels[i].r;
				bytes[i * 4 + 1] = pixels[i].g;
				bytes[i * 4 + 2] = pixels[i].b;
				bytes[i * 4 + 3] = pixels[i].a;
			}
			return Decode(new RGBLuminanceSource(bytes, width, height, RGBLuminanceSource.BitmapFormat.RGBA32));
		}
	}
}
