/*
 * Declares a repeatable assembly-level attribute whose constructor discards its namespace-name
 * argument without storing it.
 */
using System;

namespace vc.cppcli.attributes.w
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string namespaceName)
        {
        }
    }
}
