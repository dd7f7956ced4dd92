// Stand-in for Steamworks.NET's Callback<T> and CallResult<T>: they keep the handler they were made
// with, but the service never answers, so no handler is ever called.
using System;

namespace Steamworks
{
    /// <summary>A handler for a message the service would broadcast.</summary>
    public sealed class Callback<T>
    {
        readonly Action<T> m_Handler;

        Callback(Action<T> handler) { m_Handler = handler; }

        public static Callback<T> Create(Action<T> handler) { return new Callback<T>(handler); }
    }

    /// <summary>A handler for the answer to one request (a SteamAPICall_t).</summary>
    public sealed class CallResult<T>
    {
        readonly Action<T, bool> m_Handler;
        SteamAPICall_t m_Call = SteamAPICall_t.Invalid;

        CallResult(Action<T, bool> handler) { m_Handler = handler; }

        public static CallResult<T> Create(Action<T, bool> handler) { return new CallResult<T>(handler); }

        /// <summary>Waits for the answer to <paramref name="hAPICall"/>, which never comes.</summary>
        public void Set(SteamAPICall_t hAPICall) { m_Call = hAPICall; }
    }
}
