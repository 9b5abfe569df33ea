/*
 * Describes one asset bundle in a manifest: its identity, size, checksum, load flags and optional
 * name lists, plus runtime-only state. Write and FromStream share one binary layout, so fields
 * must be read back in the same order they are written. After loading, SetRootBundleVersion
 * records the root entry's version on bundles shipped in the player. IsPlayerBundle and
 * IsPatchingRequired then use that version, together with the local cache, to decide whether a
 * bundle must be fetched.
 */
using UnityEngine;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class BMEntry
{
	public byte m_id;
	public string m_name;
	public int m_version;
	public uint m_size;
	public uint m_crc;

	// flags
	public bool m_includedInPlayer;
	public bool m_alwaysLoaded;
	public bool m_alwaysDownloaded;

	// additional (optional) asset bundle info we can hang off this
	public string[] m_zscenes;
	public string[] m_zassets;
	public string[] m_requiredBundleNames;
	[PropertyFlags(PropertyFlags.PF_NONE)]	// don't save this one!
	private int m_rootBundleVersion;
	public string[] m_requiredCodes;

	// additional internal runtimefields which cannot be saved 
	[PropertyFlags(PropertyFlags.PF_NONE)]	// don't save this one!
	public bool m_loadedInMemory;
	[PropertyFlags(PropertyFlags.PF_NONE)]	// don't save this one!
	public AssetBundle m_assetBundle;

	public BMEntry()
	{
	}

	public BMEntry( byte a_id, string a_name, int a_version, uint a_size, uint a_nCrc )
	{
		m_id = a_id;
		m_name = a_name;
		m_version = a_version;
 		m_size = a_size;
 		m_crc = a_nCrc;
	}

	public bool HasRequiredCodes { get { return m_requiredCodes != null && m_requiredCodes.Length > 0; } }
	public bool IsRequiredDownload { get { return m_includedInPlayer || m_alwaysDownloaded || m_alwaysLoaded; } }
	/// <summary>
	/// While the root version is still zero, any player-included bundle counts. Once it is set, a
	/// version 5 bundle against root 5 counts and against root 6 does not.
	/// </summary>
	public bool IsPlayerBundle { get { return m_includedInPlayer && (m_rootBundleVersion == 0 || m_version == m_rootBundleVersion); } }
	public bool IsPredownloadEligible { get { return IsRequiredDownload && IsPatchingRequired; } }
	public bool IsPatchingRequired
	{
		get
		{
			// The only bundle inside the player that needs patching is the root, and only if it is different than the root in the CDN.
			if( IsPlayerBundle || Caching.IsVersionCached( m_name, m_version ) )
			{
				return false;
			}
			return true;
		}
	}

	public void SetRootBundleVersion( BMEntry a_rootEntry )
	{
		if( m_includedInPlayer )
		{
			// The fourth argument inserts "!=" between the two version columns only when they
			// differ, so mismatches stand out in the log.
			AssetFactory.LogStatus( string.Format( "---   {0,10} =PlayerRoot  {3,2}  {1,10} =Root Vers, Bundle= {2}", a_rootEntry.m_version, m_version, m_name,
												   a_rootEntry.m_version != m_version ? "!=" : string.Empty ) );
			m_rootBundleVersion = a_rootEntry.m_version;
		}
	}

	public void Write( System.IO.BinaryWriter a_binaryWriter )
	{
		a_binaryWriter.Write( m_id );
		a_binaryWriter.Write( m_name );
		a_binaryWriter.Write( m_version );
		a_binaryWriter.Write( m_size );
		a_binaryWriter.Write( m_crc );
		a_binaryWriter.Write( m_includedInPlayer );
		a_binaryWriter.Write( m_alwaysLoaded );
		a_binaryWriter.Write( m_alwaysDownloaded );

		// Each of the four arrays is written as an Int32 count followed by its strings, and a null
		// array writes a count of zero.
		if( m_zscenes == null )
		{
			a_binaryWriter.Write( 0 );
		}
		else
		{
			a_binaryWriter.Write( m_zscenes.Length );
			for( int i = 0; i < m_zscenes.Length; ++i )
			{
				a_binaryWriter.Write( m_zscenes[ i ] );
			}
		}

		if( m_zassets == null )
		{
			a_binaryWriter.Write( 0 );
		}
		else
		{
			a_binaryWriter.Write( m_zassets.Length );
			for( int i = 0; i < m_zassets.Length; ++i )
			{
				a_binaryWriter.Write( m_zassets[ i ] );
			}
		}

		if( m_requiredBundleNames == null )
		{
			a_binaryWriter.Write( 0 );
		}
		else
		{
			a_binaryWriter.Write( m_requiredBundleNames.Length );
			for( int i = 0; i < m_requiredBundleNames.Length; ++i )
			{
				a_binaryWriter.Write( m_requiredBundleNames[ i ] );
			}
		}

		if( m_requiredCodes == null )
		{
			a_binaryWriter.Write( 0 );
		}
		else
		{
			a_binaryWriter.Write( m_requiredCodes.Length );
			for( int i = 0; i < m_requiredCodes.Length; ++i )
			{
				a_binaryWriter.Write( m_requiredCodes[ i ] );
			}
		}
	}

	public static BMEntry FromStream( System.IO.BinaryReader a_binaryReader )
	{
		BMEntry entry = new BMEntry();

		entry.m_id = a_binaryReader.ReadByte();
		entry.m_name = a_binaryReader.ReadString();
		entry.m_version = a_binaryReader.ReadInt32();
		entry.m_size = a_binaryReader.ReadUInt32();
		entry.m_crc = a_binaryReader.ReadUInt32();
		entry.m_includedInPlayer = a_binaryReader.ReadBoolean();
		entry.m_alwaysLoaded = a_binaryReader.ReadBoolean();
		entry.m_alwaysDownloaded = a_binaryReader.ReadBoolean();

		// A count of zero or less leaves the array null. An empty array written by Write therefore
		// comes back as null, which HasRequiredCodes treats the same as empty.
		int arraySize = a_binaryReader.ReadInt32();
		if( arraySize > 0 )
		{
			entry.m_zscenes = new string[ arraySize ];
			for( int i = 0; i < arraySize; ++i )
			{
				entry.m_zscenes[ i ] = a_binaryReader.ReadString();
			}
		}

		arraySize = a_binaryReader.ReadInt32();
		if( arraySize > 0 )
		{
			entry.m_zassets = new string[ arraySize ];
			for( int i = 0; i < arraySize; ++i )
			{
				entry.m_zassets[ i ] = a_binaryReader.ReadString();
			}
		}

		arraySize = a_binaryReader.ReadInt32();
		if( arraySize > 0 )
		{
			entry.m_requiredBundleNames = new string[ arraySize ];
			for( int i = 0; i < arraySize; ++i )
			{
				entry.m_requiredBundleNames[ i ] = a_binaryReader.ReadString();
			}
		}

		arraySize = a_binaryReader.ReadInt32();
		if( arraySize > 0 )
		{
			entry.m_requiredCodes = new string[ arraySize ];
			for( int i = 0; i < arraySize; ++i )
			{
				entry.m_requiredCodes[ i ] = a_binaryReader.ReadString();
			}
		}

		return entry;
	}
}
