/*
 * A placeholder entry holding only settable name, path, parent and selection or ignore flags, with
 * no behavior of its own.
 */
using System.Reflection;

namespace GalroVel.Model.DummyModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DummyBGTEntry : IBGTEntry
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
        public BaseBGTFolder Parent { get; set; }
        public bool Ignored { get; set; }
        public bool Filtered { get; set; }
        public bool IsSelected { get; set; }
    }
}
