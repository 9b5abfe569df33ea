/*
 * Holds a serialized integer template ID where zero means null, with static helpers that test or
 * clear raw int, uint or tid values the same way. Generate replaces the ID with a positive,
 * nonzero number made by hashing a fresh GUID string, retrying until the masked hash is not zero.
 * The unsigned view and ToString share the same stored bits.
 */
using System;
using System.Security.Cryptography;
using Platform.Logging;

using UnityEngine;

[Serializable]
public class tid
{
    public const int NULL = 0;

    [SerializeField]
    [PropertyFlags(PropertyFlags.PF_SAVE)]
    [Tooltip("The actual unique ID for this template.")]
    [HideInInspector]
    private int m_uniqueID = 0;

    public tid() { }

    public int TID { get { return m_uniqueID; } }
    public uint UTID { get { return (uint)TID; } }

    public bool IsNull() { return IsNull(m_uniqueID); }

    public static bool IsNull(int a_nTemplateID) { return a_nTemplateID == tid.NULL; }
    public static bool IsNull(uint a_nTemplateID) { return IsNull((int)a_nTemplateID); }
    /// <summary>
    /// A null reference counts as null, so callers can skip a separate null check.
    /// </summary>
    public static bool IsNull(tid a_templateID) { return a_templateID == null || a_templateID.IsNull(); }

    public override string ToString()
    {
        return UTID.ToString();
    }

    public string GetTIDWithPrefix()
    {
        return "TID:" + ToString();
    }

    public void Clear() { tid.Clear(out m_uniqueID); }
    public static void Clear(out int a_nTemplateID) { a_nTemplateID = tid.NULL; }

    public void Generate()
    {
        this.Clear();
        m_uniqueID = GenerateTemplateID();
    }

    public static int GenerateTemplateID()
    {
        int nID = tid.NULL;
        do
        {
            Guid guid = Guid.NewGuid();

            if (guid != Guid.Empty)
            {
                // hash the guid and keep only the positive range, up to 2,147,483,647
                nID = (int)HashAlgorithms.DJBHash(guid.ToString()) & int.MaxValue;
            }
        }
        while (IsNull(nID)); // just in case the top bit happened to be the only set bit

        return nID;
    }

    /// <summary>
    /// A null reference casts to 0 rather than throwing, which keeps it consistent with IsNull.
    /// </summary>
    public static explicit operator int(tid a_templateID) { return IsNull(a_templateID) ? tid.NULL : a_templateID.TID; }
    public static explicit operator uint(tid a_templateID) { return (uint)(IsNull(a_templateID) ? tid.NULL : a_templateID.UTID); }
}
