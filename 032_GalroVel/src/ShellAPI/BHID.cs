/*
 * Exposes fixed shell GUIDs under named properties. Each getter parses and returns a new Guid on
 * every call, so nothing is cached or shared.
 */
using System;

namespace ShellAPI
{
    public static class BHID
    {
        public static Guid SFUIObject
        {
            get { return new Guid("3981e225-f559-11d3-8e3a-00c04f6837d5"); }
        }

        public static Guid IID_IShellFolder2
        {
            get { return new Guid("93F2F68C-1D1B-11d3-A30E-00C04F79ABD1"); }
        }

        public static Guid EnumItems
        {
            get { return new Guid("94f60519-2850-4924-aa5a-d15e84868039"); }
        }

        public static Guid LinkTargetItem
        {
            get { return new Guid("3981e228-f559-11d3-8e3a-00c04f6837d5"); }
        }

        public static Guid BHID_SFObject
        {
            get { return new Guid("3981e224-f559-11d3-8e3a-00c04f6837d5"); }
        }
    }
}
