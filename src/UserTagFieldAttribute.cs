using System;

using UnityEngine;

/// <summary>
/// This class is mean to allow for easy editing regarding user tags.  Please see the schema for proper use.
/// </summary>
public class UserTagFieldAttribute : PropertyAttribute
{
    /// <summary>
    /// Gets the type of the tag.
    /// </summary>
    /// <value>The type of the tag.</value>
    public readonly string TagType;

    /// <summary>
    /// Initializes a new instance of the <see cref="UserTagFieldAttribute" /> class.
    /// </summary>
    /// <param name="a_tagType">Type of the tag.</param>
    public UserTagFieldAttribute(string a_tagType)
    {
        TagType = a_tagType;
    }
}
