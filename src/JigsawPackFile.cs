using System.IO;
using System.Text;

/// <summary>
/// A picture pack (.ljpack): the header, the lengths of the encrypted metadata, preview and
/// payload, then the three blobs in that order.
/// </summary>
public class JigsawPackFile
{
	public const int HEADER = 1346849098;

	byte[] meta;
	byte[] preview;

	public JigsawPackFile(string path)
	{
		using (var reader = new BinaryReader(File.OpenRead(path)))
		{
			if (reader.ReadInt32() != HEADER)
				throw new InvalidDataException("Not a jigsaw pack: " + path);
			var metaLength = reader.ReadInt32();
			var previewLength = reader.ReadInt32();
			reader.ReadInt32();
			meta = reader.ReadBytes(metaLength);
			preview = reader.ReadBytes(previewLength);
		}
	}

	public string getYaml()
	{
		return Encoding.UTF8.GetString(meta.basicDecrypt());
	}

	public byte[] getThumbBytes()
	{
		return preview.basicDecrypt();
	}
}
