/*
 * Marker attribute that can be applied to an assembly more than once.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
internal class AssemblyLabelAttribute : Attribute
{
  public AssemblyLabelAttribute(string openSource) {}
}
