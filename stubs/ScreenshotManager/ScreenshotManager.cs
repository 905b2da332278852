// Stands in for the native gallery-save plug-in: writes the image as a PNG file into Application.persistentDataPath.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
	public static event Action<string> OnImageSaved;

	public static void SaveImage(Texture2D texture, string fileName, string fileType)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName + "." + fileType);
		File.WriteAllBytes(path, Png(texture));
		if (OnImageSaved != null) OnImageSaved(path);
	}

	// RGBA, 8 bits, rows top first (Unity's pixel rows start at the bottom).
	static byte[] Png(Texture2D t)
	{
		int w = t.width, h = t.height;
		Color[] px = t.GetPixels(0, 0, w, h);
		MemoryStream pixels = new MemoryStream(), png = new MemoryStream();
		using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			for (int y = h - 1; y >= 0; --y)
			{
				z.WriteByte(0);
				for (int x = 0; x < w; ++x)
				{
					Color c = px[y * w + x];
					foreach (float f in new[] { c.r, c.g, c.b, c.a }) z.WriteByte((byte)(Math.Clamp(f, 0f, 1f) * 255f + 0.5f));
				}
			}
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		byte[] header = new byte[13];
		Be(header, 0, w); Be(header, 4, h); header[8] = 8; header[9] = 6;
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", pixels.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream s, string type, byte[] data)
	{
		byte[] b = new byte[data.Length + 12];
		Be(b, 0, data.Length);
		Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
		data.CopyTo(b, 8);
		uint crc = 0xFFFFFFFF;
		for (int i = 4; i < b.Length - 4; ++i)
		{
			crc ^= b[i];
			for (int k = 0; k < 8; ++k) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
		}
		Be(b, b.Length - 4, (int)~crc);
		s.Write(b);
	}

	static void Be(byte[] b, int at, int v)
	{
		b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
	}
}
