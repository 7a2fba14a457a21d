/*
 * Two record shapes for ignored files, each keyed by a hash and path with an optional last-access
 * date. The cloud record adds entry, picker, auth, parent and nickname identifiers, and the local
 * record adds a tool type.
 */
using System;
using System.Reflection;

namespace GalroVel.Model.DalModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CloudIgnoredFile : IIgnoredFile
    {
        public int Id { get; set; }

        public string Hash { get; set; }

        public string EntryId { get; set; }

        public int PickerId { get; set; }

        public string AuthId { get; set; }

        public string FullPath { get; set; }

        public string ParentId { get; set; }

        public string NickName { get; set; }

        public DateTime? LastAccessDate { get; set; }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LocalIgnoredFile : IIgnoredFile
    {
        public int Id { get; set; }

        public string Hash { get; set; }

        public string FullPath { get; set; }

        public DateTime? LastAccessDate { get; set; }

        public BGToolType BGToolType { get; set; }
    }
}
