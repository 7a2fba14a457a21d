/*
 * Declares an assembly-level attribute that may be applied more than once and whose constructor
 * takes a string but keeps nothing.
 */
namespace CloudStoragePicker
{
    using CloudStoragePicker.V225.WPFUI;
    using System;
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple=true)]
    internal sealed class AssemblyTypeSettingsController : Attribute
    {
        public AssemblyTypeSettingsController(string value) {}
    }
}
