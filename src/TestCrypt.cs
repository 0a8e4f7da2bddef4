/*
 * Packs a source folder into a .ljpack file when the scene starts. The metadata, preview and
 * payload files each pass through Crypt.basicEncrypt.
 */
using UnityEngine;
using System.IO;

public class TestCrypt : MonoBehaviour
{
	public string packName = "angels-among-us";

	// Use this for initialization
	void Start ()
	{
		string basePath = "C:\\dev\\unity\\Jigsaw2014\\Jigsaw\\Packs\\" + packName + ".source";
		byte[] metaData = File.ReadAllBytes(basePath + "\\pack.yaml");
		byte[] metaEnc = Crypt.basicEncrypt(metaData);
		byte[] previewData = File.ReadAllBytes(basePath + "\\pack.jpg");
		byte[] previewEnc = Crypt.basicEncrypt(previewData);
		byte[] payload = File.ReadAllBytes(basePath + "\\payload.zip");
		byte[] payloadEnc = Crypt.basicEncrypt(payload);
		FileStream pack = new FileStream("C:\\dev\\unity\\Jigsaw2014\\Jigsaw\\Packs\\" + packName + ".ljpack", FileMode.Create);
		BinaryWriter bw = new BinaryWriter(pack);
		// After the header come three lengths, each written by BinaryWriter as four little-endian
		// bytes, then the three encrypted blocks in the same order, so a reader can slice them.
		bw.Write(JigsawPackFile.HEADER);
		bw.Write(metaEnc.Length);
		bw.Write(previewEnc.Length);
		bw.Write(payloadEnc.Length);
		bw.Write(metaEnc);
		bw.Write(previewEnc);
		bw.Write(payloadEnc);
		bw.Flush();
		bw.Close();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
