/*
 * Declares an empty marker attribute for fields, properties and methods.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
public class LeaderboardGameModesAttribute : Attribute
{
}
