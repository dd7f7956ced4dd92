// Stand-in for Steamworks.NET's id and handle types (PublishedFileId_t, AppId_t, SteamAPICall_t,
// UGCUpdateHandle_t): plain wrapped numbers, compared by value.
using System;

namespace Steamworks
{
    public struct PublishedFileId_t : IEquatable<PublishedFileId_t>
    {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }

        public bool Equals(PublishedFileId_t other) { return m_PublishedFileId == other.m_PublishedFileId; }
        public override bool Equals(object obj) { return obj is PublishedFileId_t && Equals((PublishedFileId_t)obj); }
        public override int GetHashCode() { return m_PublishedFileId.GetHashCode(); }
        public override string ToString() { return m_PublishedFileId.ToString(); }
        public static bool operator ==(PublishedFileId_t a, PublishedFileId_t b) { return a.m_PublishedFileId == b.m_PublishedFileId; }
        public static bool operator !=(PublishedFileId_t a, PublishedFileId_t b) { return !(a == b); }
    }

    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
        public override bool Equals(object obj) { return obj is AppId_t && Equals((AppId_t)obj); }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
        public static bool operator ==(AppId_t a, AppId_t b) { return a.m_AppId == b.m_AppId; }
        public static bool operator !=(AppId_t a, AppId_t b) { return !(a == b); }
    }

    /// <summary>The handle of a request to the service; Invalid when the request was not sent.</summary>
    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }

        public override string ToString() { return m_SteamAPICall.ToString(); }
    }

    /// <summary>The handle of a pending workshop item update; Invalid when none was started.</summary>
    public struct UGCUpdateHandle_t
    {
        /// <summary>
        /// Invalid is the handle 0 in this stub, whereas Steamworks.NET uses the all-ones value
        /// (0xffffffffffffffff), so a zero handle counts as Invalid only here.
        /// </summary>
        public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(0);

        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }

        public override string ToString() { return m_UGCUpdateHandle.ToString(); }
    }
}
