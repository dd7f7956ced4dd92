/*
 * Creates, looks up and destroys native telemetry sessions and raw network streams, pairing each
 * native pointer with a C# wrapper. Create methods return a wrapper whose finalizer stays enabled,
 * and lookups by ID suppress it at once. The Destroy methods that take a wrapper destroy by ID and
 * suppress the finalizer only when the native call succeeds. One lazily created instance is
 * shared, and its finalizer or Release frees the native manager.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CyveVo
{
    namespace CSharpIntegration
    {
        /// <summary>
        /// Factory and registry for native telemetry sessions and streams. Wrappers it creates own
        /// their native handle through their finalizers; wrappers looked up by ID do not.
        /// </summary>
        public unsafe class TelemetryManager
        {
            private const string DLLName = "dsruntime";

            public delegate void AssertDelegate(string Condition, string FunctionName, string FileName, UInt32 Line, string AssertMessage);
            public delegate void LogDelegate(string LogChannelName, string LogMessage);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern IntPtr TelemetryManager_CreateTelemetryStreamInstance();

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern IntPtr TelemetryManager_GetTelemetryStreamInstanceByID(ulong TelemetryStreamInstanceID);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryManager_DestroyTelemetryStreamInstanceByID(ulong TelemetryStreamInstanceID);

            /// <summary>
            /// The public Destroy methods call the ByID exports, while the wrapper finalizers call
            /// the pointer forms directly.
            /// </summary>
            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryManager_DestroyTelemetryStreamInstance(IntPtr TelemetryStreamInstanceIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern IntPtr TelemetryManager_CreateTelemetryInstance();

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern IntPtr TelemetryManager_GetTelemetryInstanceByID(ulong TelemetryInstanceID);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryManager_DestroyTelemetryInstanceByID(ulong TelemetryInstanceID);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryManager_DestroyTelemetryInstance(IntPtr TelemetryInstanceIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern void TelemetryManager_Release();

            static TelemetryManager SingletonInstance;

            TelemetryManager()
            {
            }

            // Singleton
            public static TelemetryManager GetInstance()
            {
                if (SingletonInstance == null)
                {
                    SingletonInstance = new TelemetryManager();
                }

                return SingletonInstance;
            }

            // Destructor
            ~TelemetryManager() 
            {
                // As with MemoryManager, this runs only once the static reference no longer keeps
                // the instance alive.
                TelemetryManager_Release();
                SingletonInstance = null;
            }

            public TelemetryStream CreateTelemetryStreamInstance()
            {
                // The native pointer is wrapped without a zero check, so call IsValid on the
                // result before use.
                TelemetryStream TelemetryStreamInstance = new TelemetryStream(TelemetryManager_CreateTelemetryStreamInstance());
                return TelemetryStreamInstance;
            }

            /// <summary>
            /// The returned wrapper does not own the native stream: its finalizer is suppressed, so
            /// the stream stays alive for the wrapper that created it.
            /// </summary>
            public TelemetryStream GetTelemetryStreamInstanceByID(ulong TelemetryStreamInstanceID)
            {
                TelemetryStream TelemetryStreamInstance = new TelemetryStream(TelemetryManager_GetTelemetryStreamInstanceByID(TelemetryStreamInstanceID));
                GC.SuppressFinalize(TelemetryStreamInstance);
                return TelemetryStreamInstance;
            }

            public bool DestroyTelemetryStreamInstanceByID(ulong TelemetryStreamInstanceID)
            {
                return TelemetryManager_DestroyTelemetryStreamInstanceByID(TelemetryStreamInstanceID);
            }

            public bool DestroyTelemetryStreamInstance(TelemetryStream TelemetryStreamInstance)
            {
                // A null wrapper or a zero-pointer wrapper returns false without any native call.
                if (TelemetryStreamInstance == null)
                {
                    return false;
                }

                if (!TelemetryStreamInstance.IsValid())
                {
                    return false;
                }

                // The ID is read through the live pointer first and then used for the destroy
                // call. If the native destroy fails, the finalizer stays enabled and destroys the
                // stream by pointer when the wrapper is collected.
                bool bResult = TelemetryManager_DestroyTelemetryStreamInstanceByID(TelemetryStreamInstance.GetTelemetryStreamInstanceID());
                if (bResult)
                {
                    GC.SuppressFinalize(TelemetryStreamInstance);
                }
                // This only clears the local parameter. The caller's wrapper keeps its pointer,
                // but its finalizer no longer runs once the stream has been destroyed.
                TelemetryStreamInstance = null;

                return bResult;
            }

            public Telemetry CreateTelemetryInstance()
            {
                // Same pattern as streams: the pointer is wrapped unchecked and the finalizer
                // stays on, so the caller's wrapper owns the session until
                // DestroyTelemetryInstance or collection.
                Telemetry TelemetryInstance = new Telemetry(TelemetryManager_CreateTelemetryInstance());
                return TelemetryInstance;
            }

            /// <summary>
            /// As for streams, the returned wrapper does not own the instance: its finalizer is
            /// suppressed.
            /// </summary>
            public Telemetry GetTelemetryInstanceByID(ulong TelemetryInstanceID)
            {
                // For example, a session can be reached here from the value its
                // GetTelemetryInstanceID returned, without this wrapper taking over its
                // destruction.
                Telemetry TelemetryInstance = new Telemetry(TelemetryManager_GetTelemetryInstanceByID(TelemetryInstanceID));
                GC.SuppressFinalize(TelemetryInstance);
                return TelemetryInstance;
            }

            public bool DestroyTelemetryInstanceByID(ulong TelemetryInstanceID)
            {
                return TelemetryManager_DestroyTelemetryInstanceByID(TelemetryInstanceID);
            }

            public bool DestroyTelemetryInstance(Telemetry TelemetryInstance)
            {
                if (TelemetryInstance == null)
                {
                    return false;
                }

                // Checking IsValid first keeps a zero pointer from reaching
                // GetTelemetryInstanceID.
                if (!TelemetryInstance.IsValid())
                {
                    return false;
                }

                // Destroys by ID, but the wrapper's pointer is left unchanged, so IsValid still
                // returns true afterwards; its finalizer no longer runs.
                bool bResult = TelemetryManager_DestroyTelemetryInstanceByID(TelemetryInstance.GetTelemetryInstanceID());
                if (bResult)
                {
                    // Suppressed only on success, so after a failed destroy, collection remains
                    // the fallback that destroys the session by pointer.
                    GC.SuppressFinalize(TelemetryInstance);
                }
                return bResult;
            }

            public void Release()
            {
                // Leaves SingletonInstance and any existing wrappers as they are.
                TelemetryManager_Release();
            }
        }
    }
}
