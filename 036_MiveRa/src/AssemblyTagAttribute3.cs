/*
 * Repeatable assembly-level attribute; its constructor takes a tag string and ignores it.
 */
using System;

[global::System.AttributeUsage(global::System.AttributeTargets.Assembly, AllowMultiple=true)]
internal class AssemblyTagAttribute3 : global::System.Attribute
{
	public AssemblyTagAttribute3(string tag)
    {
    }
}
