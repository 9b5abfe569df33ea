/*
 * Maps an AuthenProvider value to the DescriptionAttribute text on its enum field, returning null
 * when there is none.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using UnityEngine;

public static class AuthenExtensions
{
	public static string GetWebName(this AuthenProvider a_eProvider)
	{
		// Undefined values print as digits, so GetField finds no field and null is returned.
		FieldInfo gameType = a_eProvider.GetType().GetField(a_eProvider.ToString());
		
		if (gameType != null)
		{
			DescriptionAttribute fieldInformation =
					(DescriptionAttribute) Attribute.GetCustomAttribute(gameType, typeof(DescriptionAttribute));
			
			if (fieldInformation != null)
			{
				return fieldInformation.Description;
			}
		}
		
		return null;
	}
}
