using System.IO;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// GZip packing of byte arrays, used for the cloud snapshot of the savegame
/// (CloudStorageManager.CompressSavegame / UncompressSavegame).
/// </summary>
public static class Compression
{
	/// <summary>
	/// Returns data packed as a GZip stream.
	/// </summary>
	public static byte[] CompressBytes(byte[] data)
	{
		using (MemoryStream output = new MemoryStream())
		{
			using (GZipOutputStream gzip = new GZipOutputStream(output))
			{
				gzip.IsStreamOwner = false;
				gzip.Write(data, 0, data.Length);
			}
			return output.ToArray();
		}
	}

	/// <summary>
	/// Returns the bytes packed in the GZip stream data.
	/// </summary>
	public static byte[] UncompressBytes(byte[] data)
	{
		using (MemoryStream input = new MemoryStream(data))
		{
			using (GZipInputStream gzip = new GZipInputStream(input))
			{
				using (MemoryStream output = new MemoryStream())
				{
					gzip.CopyTo(output);
					return output.ToArray();
				}
			}
		}
	}
}
