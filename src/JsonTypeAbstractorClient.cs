using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;

using Platform.Logging;

/// <summary>
/// How converting typenames from the Server to the Client works:
/// 
/// Server: System.Collections.Generic.List`1[[System.String]]
/// Client: System.Collections.Generic.List`1[[System.String, mscorlib]]
/// 
/// It just means we need the type decoder to insert the assembly the generic parameter type is coming from.  
/// When the .NET framework is looking for types, it doesn't know what each parameter is, NEEDS the assembly name to load the generic
/// </summary>
public class JsonTypeAbstractorClient : System.Runtime.Serialization.SerializationBinder
{
    private const string SUBSYSTEM = "JsonTypeAbstractor";

    private System.Threading.ReaderWriterLockSlim m_typeLock = new System.Threading.ReaderWriterLockSlim();
    private Dictionary<string, System.Type> m_typeCache = new Dictionary<string, System.Type>();

    public JsonTypeAbstractorClient() { }

    /// <summary>
    /// Resolves a type from its assembly and type name, decoding generic arguments and caching the result.
    /// </summary>
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        // The .NET Framework has a very strange inconsistancy with type entries, using this AQN means we don't need to search
        System.Type foundType = System.Type.GetType(typeName + ", " + assemblyName);
        if (foundType != null)
            return foundType;

        // otherwise, we need to convert this type

        // attempt to find the type in our cache
        m_typeLock.EnterReadLock();
        if (m_typeCache.TryGetValue(typeName, out foundType))
        {
            m_typeLock.ExitReadLock();
            return foundType;
        }
        m_typeLock.ExitReadLock();

        // we need to decode the typename and possibly have to calculate the assemblies
        string decodedTypeName = DecodeTypeName(typeName);

        // only one thread should write to the cache at a time
        m_typeLock.EnterWriteLock();

        // in the edge case that a different thread got it before us, lets just grab that and exit
        if (m_typeCache.TryGetValue(typeName, out foundType))
        {
            m_typeLock.ExitWriteLock();
            return foundType;
        }

        // attempt to locate this type in all loaded assemblies
        foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
        {
            // these assemblies should never have templates, it's a large waste of resources to look for them
            if (assembly.FullName.StartsWith("System") || assembly.FullName.StartsWith("Unity"))
                continue;

            // search this assembly for our type
            foundType = assembly.GetType(decodedTypeName);
            if (foundType != null)
                break;
        }

        // until we get assemblies with namespace fixups everywhere, we need to manually override this issue
        if (foundType == null && decodedTypeName.StartsWith("ClientMeta."))
        {
            foundType = System.Type.GetType(decodedTypeName.Remove(0, "ClientMeta.".Length) + ", Assembly-CSharp");
            if (foundType == null)
            {
                Logger.LogError(SUBSYSTEM, "Failed to find the type \"" + typeName + ", " + assemblyName + "\"");
            }
        }

        // this covers types which fail to be found at all and the types that may have failed to decode properly
        m_typeCache[typeName] = foundType;
        m_typeLock.ExitWriteLock();
        return foundType;
    }

    private string DecodeTypeName(string a_originalTypeName)
    {
        // if this is a generic type, we need to decode it properly
        int genericPos = a_originalTypeName.IndexOf("[[");
        if (genericPos < 0)
            return a_originalTypeName;

        string decodedTypeName = a_originalTypeName;
        try
        {
            // server - System.Collections.Generic.List`1[[System.String]]
            // client - System.Collections.Generic.List`1[[System.String, mscorlib]]
            string firstPart = decodedTypeName.Substring(0, genericPos);
            int argCount = firstPart.LastIndexOf('`');
            int genericParams = int.Parse(firstPart.Substring(argCount + 1));

            int lastArrayPos = decodedTypeName.LastIndexOf("]");
            string allArgs = decodedTypeName.Substring(genericPos + 1, lastArrayPos - genericPos - 1);

            List<System.Type> decodedList = DecodeGenericTypeList(allArgs);
            if (decodedList != null)
            {
                if (decodedList.Count != genericParams)
                {
                    string names = string.Empty;
                    foreach (var type in decodedList)
                        names += "\n    " + type.FullName;

                    Logger.LogError(SUBSYSTEM, "Type \"" + a_originalTypeName + "\" expected " + genericParams + " types but we found " + decodedList.Count + ":" + names);
                    return a_originalTypeName;
                }

                decodedTypeName = firstPart + "[";
                for (int i = 0; i < decodedList.Count; i++)
                {
                    if (i > 0)
                        decodedTypeName += ",";

                    System.Type type = decodedList[i];
                    decodedTypeName += "[" + type.FullName + ", " + type.Assembly.GetName().Name + "]";
                }
                decodedTypeName += "]";
            }
            else
            {
                Logger.LogError(SUBSYSTEM, "Failed to parse the generic type list of: \"" + a_originalTypeName + "\"");
                return a_originalTypeName;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(SUBSYSTEM, "Failed to decode the generic type: \"" + a_originalTypeName + "\"\n" + e.ToString());
            return a_originalTypeName;
        }

        return decodedTypeName;
    }

    private List<System.Type> DecodeGenericTypeList(string a_genericArgs)
    {
        List<System.Type> decodedList = new List<System.Type>();

        // we loop through each bracketed generic argument, each of which is a valid AQN
        int startIndex = 0;
        int endIndex = 0;
        int depthCount = 0;
        while (startIndex < a_genericArgs.Length)
        {
            endIndex = startIndex + 1;
            while (true)
            {
                // this should be validated well enough that this should be rare...but we want to avoid blowing up
                if (endIndex >= a_genericArgs.Length)
                {
                    Logger.LogError(SUBSYSTEM, "Generic type segment is malformed: \"" + a_genericArgs.Substring(startIndex) + "\"");
                    return null;
                }

                // when we hit a ']', we will see if the next part of the AQN may be appended, or we will assume the entry is finished
                if (a_genericArgs[endIndex] == ']')
                {
                    if (depthCount == 0)
                        break;

                    depthCount--;
                }

                if (a_genericArgs[endIndex] == '[')
                    depthCount++;

                endIndex++;
            }

            string genericArg = a_genericArgs.Substring(startIndex + 1, endIndex - startIndex - 1);

            int lastBracketPosition = genericArg.LastIndexOf(']');
            int assemblySplit = genericArg.IndexOf(',', lastBracketPosition + 1);

            // the type name must be followed by its assembly name
            if (assemblySplit < 0)
            {
                Logger.LogError(SUBSYSTEM, "Generic type argument \"" + genericArg + "\" does not have an assembly defined");
                return null;
            }

            string typeString = genericArg.Substring(0, assemblySplit).Trim();

            // now we simply read the character after the ',' until the NextIndexOf(commaIndex, ',') - 1
            int nextSplit = System.Math.Max(genericArg.IndexOf(',', assemblySplit + 1), genericArg.Length);
            string assemblyString = genericArg.Substring(assemblySplit + 1, nextSplit - assemblySplit - 1).Trim();

            System.Type decodedType = BindToType(assemblyString, typeString);
            if (decodedType == null)
                return null;

            decodedList.Add(decodedType);

            startIndex = endIndex + 1;
            while (startIndex < a_genericArgs.Length && a_genericArgs[startIndex] != '[')
                startIndex++;
        }

        return decodedList;
    }
}
