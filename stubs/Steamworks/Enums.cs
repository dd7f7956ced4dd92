// Stand-in for Steamworks.NET's enumerations that the game names (EResult, EItemState,
// EWorkshopFileType), with the members it uses.
using System;

namespace Steamworks
{
    /// <summary>Outcome of a request; 0 is "no result".</summary>
    public enum EResult
    {
        k_EResultOK = 1,
    }

    /// <summary>State bits of a subscribed workshop item (GetItemState).</summary>
    [Flags]
    public enum EItemState
    {
        k_EItemStateInstalled = 1 << 2,
        k_EItemStateNeedsUpdate = 1 << 3,
    }

    public enum EWorkshopFileType
    {
        k_EWorkshopFileTypeFirst = 0,
    }
}
