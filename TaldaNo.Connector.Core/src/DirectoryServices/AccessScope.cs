/*
 * Flags for how far a rule reaches. The composites are ORs of base bits, e.g. SelfAndChildren 3 =
 * 1|2 and All 7 = 1|2|4.
 */
using System;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    [Flags]
    public enum AccessScope : int
    {
        None = 0,
        ThisObjectOnly = 0x00000001,
        Children = 0x00000002,
        SelfAndChildren = 0x00000003,
        DescendentsOfChildren = 0x00000004, // What AD calls the subtree
        ChildrenAndDescendents = 0x00000006, // "
        All = 0x00000007
    }
}
