using System;

/// <summary>
/// Marks an int field as the template ID of an asset of m_assetType, with the name and help text the
/// editor shows; m_requiredComponents are the components the asset must hold.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class TemplateIDFieldAttribute : Attribute
{
	public readonly Type m_assetType;
	public readonly string m_name;
	public readonly string m_description;
	public readonly Type[] m_requiredComponents;

	public TemplateIDFieldAttribute(Type a_assetType, string a_name, string a_description)
		: this(a_assetType, a_name, a_description, new Type[0])
	{
	}

	public TemplateIDFieldAttribute(Type a_assetType, string a_name, string a_description, Type[] a_requiredComponents)
	{
		m_assetType = a_assetType;
		m_name = a_name;
		m_description = a_description;
		m_requiredComponents = a_requiredComponents;
	}
}
