using System;

/// <summary>
/// Where an asset lies: its file name with folders and extension, as the asset manifest lists it.
/// </summary>
[Serializable]
public class AssetPath
{
	public string FileName;

	public AssetPath()
	{
	}

	public AssetPath(string a_fileName)
	{
		FileName = a_fileName;
	}

	public override string ToString()
	{
		return FileName;
	}
}
