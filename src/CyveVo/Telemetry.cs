/*
 * Wraps one native telemetry session held as a raw pointer, and every public method passes that
 * pointer with its arguments to a native export and returns the result as is. Instances come from
 * TelemetryManager, which either leaves the finalizer to destroy the session or suppresses it. The
 * sequence TelemetryComponent follows is create, register the configuration callback, Start with a
 * game and build ID, then submit events and state as serialized strings. Pause, Resume and
 * Terminate act on the same pointer.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CyveVo
{
    namespace CSharpIntegration
    {
        public unsafe class Telemetry
        {
            private const string DLLName = "dsruntime";

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern ulong Telemetry_GetTelemetryInstanceID(IntPtr TelemetryIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool Telemetry_Start(IntPtr TelemetryIntPtr, string GameID, string BuildID);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool Telemetry_SetStateSerialized(IntPtr TelemetryIntPtr, string StateKey, string StateData);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool Telemetry_SubmitSerialized(IntPtr TelemetryIntPtr, string EventKey, string EventData);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool Telemetry_IsPaused(IntPtr TelemetryIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern void Telemetry_Pause(IntPtr TelemetryIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern void Telemetry_Resume(IntPtr TelemetryIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool Telemetry_IsTerminated(IntPtr TelemetryIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern void Telemetry_Terminate(IntPtr TelemetryIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool Telemetry_SetOnlinePlatformIdentifier(IntPtr TelemetryIntPtr, string OnlinePlatformIdentifier);

            /// <summary>
            /// Takes the address of a pinned managed object rather than a string, as
            /// SetOnlinePlatformUserID shows.
            /// </summary>
            [DllImport("dsruntime", CallingConvention = CallingConvention.Cdecl)]
            static extern bool Telemetry_SetOnlinePlatformUserID(IntPtr TelemetryIntPtr, IntPtr OnlinePlatformUserIDIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern void Telemetry_SetOnUserSpecificConfigurationAvailableCallback(IntPtr TelemetryIntPtr, IntPtr OnUserSpecificConfigurationAvailableCallback);

            /// <summary>
            /// Imported here so the finalizer can destroy the session by pointer without going
            /// through TelemetryManager.
            /// </summary>
            [DllImport("dsruntime", CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryManager_DestroyTelemetryInstance(IntPtr TelemetryIntPtr);

            /// <summary>
            /// Signature native code uses when it calls back with user-specific configuration as a
            /// JSON string.
            /// </summary>
            public delegate void OnUserSpecificConfigurationAvailableDelegate(string UserSpecificConfigurationJSONString);

            /// <summary>
            /// IsValid reports whether this is nonzero, and the other methods pass it on without
            /// checking.
            /// </summary>
            IntPtr TelemetryImplIntPtr;

            public Telemetry(IntPtr InTelmetryImplIntPtr)
            {
                TelemetryImplIntPtr = InTelmetryImplIntPtr;
            }

            /// <summary>
            /// Runs on the finalizer thread, unless TelemetryManager.DestroyTelemetryInstance already
            /// destroyed this session.
            /// </summary>
            ~Telemetry()
            {
                TelemetryManager_DestroyTelemetryInstance(TelemetryImplIntPtr);
                // Zeroed after destruction so that IsValid reports false from then on.
                TelemetryImplIntPtr = IntPtr.Zero;
            }

            public ulong GetTelemetryInstanceID()
            {
                return Telemetry_GetTelemetryInstanceID(TelemetryImplIntPtr);
            }

            public bool Start(string GameID, string BuildID)
            {
                return Telemetry_Start(TelemetryImplIntPtr, GameID, BuildID);
            }

            /// <summary>
            /// StateData here and EventData below arrive already serialized, and TelemetryComponent
            /// wraps plain values in quotes before calling.
            /// </summary>
            public bool SetStateSerialized(string StateKey, string StateData)
            {
                return Telemetry_SetStateSerialized(TelemetryImplIntPtr, StateKey, StateData);
            }

            public bool SubmitSerialized(string EventKey, string EventData)
            {
                return Telemetry_SubmitSerialized(TelemetryImplIntPtr, EventKey, EventData);
            }

            public void Pause()
            {
                Telemetry_Pause(TelemetryImplIntPtr);
            }

            public bool IsPaused()
            {
                return Telemetry_IsPaused(TelemetryImplIntPtr);
            }

            public void Resume()
            {
                Telemetry_Resume(TelemetryImplIntPtr);
            }

            public bool IsTerminated()
            {
                return Telemetry_IsTerminated(TelemetryImplIntPtr);
            }

            public void Terminate()
            {
                Telemetry_Terminate(TelemetryImplIntPtr);
            }

            public bool SetOnlinePlatformIdentifier(string OnlinePlatformIdentifier)
            {
                return Telemetry_SetOnlinePlatformIdentifier(TelemetryImplIntPtr, OnlinePlatformIdentifier);
            }

            public bool SetOnlinePlatformUserID(object OnlinePlatformUserID)
            {
                // Pinning stops the garbage collector from moving the object while native code
                // reads its address, and GCHandle.Alloc with Pinned throws for objects whose
                // layout cannot be pinned.
                GCHandle PinnedGCHandle = GCHandle.Alloc(OnlinePlatformUserID, GCHandleType.Pinned);
                bool bRetVal = Telemetry_SetOnlinePlatformUserID(TelemetryImplIntPtr, PinnedGCHandle.AddrOfPinnedObject());
                // The pin lasts only for this call, and once it is freed the object may move, so
                // the address is meaningful only while the native call runs.
                PinnedGCHandle.Free();

                return bRetVal;
            }

            public void SetOnUserSpecificConfigurationAvailableCallback(OnUserSpecificConfigurationAvailableDelegate OnUserSpecificConfigurationAvailableCallbackDelegate)
            {
                // The function pointer does not keep the delegate alive, so the caller must hold a
                // reference to the delegate for as long as native code may invoke it.
                IntPtr OnUserSpecificConfigurationAvailableCallbackIntPtr = Marshal.GetFunctionPointerForDelegate(OnUserSpecificConfigurationAvailableCallbackDelegate);
                Telemetry_SetOnUserSpecificConfigurationAvailableCallback(TelemetryImplIntPtr, OnUserSpecificConfigurationAvailableCallbackIntPtr);
            }

            public bool IsValid()
            {
                // A zero pointer means the native create or lookup returned zero, or the finalizer
                // has already run.
                return TelemetryImplIntPtr != IntPtr.Zero;
            }
        }
    }
}
