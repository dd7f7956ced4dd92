using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CyveVo
{
    namespace CSharpIntegration
    {
        /// <summary>
        /// Factory and registry for native telemetry sessions and streams. Wrappers it returns own
        /// their native handle through their finalizers.
        /// </summary>
        public unsafe class TelemetryManager
        {
            private const string DLLName = "dsruntime";

            /// <summary>
            /// Signatures for native assert and log hooks.
            /// </summary>
            public delegate void AssertDelegate(string Condition, string FunctionName, string FileName, UInt32 Line, string AssertMessage);
            public delegate void LogDelegate(string LogChannelName, string LogMessage);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern IntPtr TelemetryManager_CreateTelemetryStreamInstance();

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern IntPtr TelemetryManager_GetTelemetryStreamInstanceByID(ulong TelemetryStreamInstanceID);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryManager_DestroyTelemetryStreamInstanceByID(ulong TelemetryStreamInstanceID);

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

            /// <summary>
            /// Lazily created and not locked, so use it from one thread only.
            /// </summary>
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
                TelemetryManager_Release();
                SingletonInstance = null;
            }

            /// <summary>
            /// Always returns a wrapper; check IsValid, since native creation may return
            /// IntPtr.Zero.
            /// </summary>
            public TelemetryStream CreateTelemetryStreamInstance()
            {
                TelemetryStream TelemetryStreamInstance = new TelemetryStream(TelemetryManager_CreateTelemetryStreamInstance());
                return TelemetryStreamInstance;
            }

            /// <summary>
            /// The returned wrapper has its own finalizer, which destroys the native stream. A
            /// second wrapper for the same ID therefore leads to a double destroy.
            /// </summary>
            public TelemetryStream GetTelemetryStreamInstanceByID(ulong TelemetryStreamInstanceID)
            {
                TelemetryStream TelemetryStreamInstance = new TelemetryStream(TelemetryManager_GetTelemetryStreamInstanceByID(TelemetryStreamInstanceID));
                return TelemetryStreamInstance;
            }

            public bool DestroyTelemetryStreamInstanceByID(ulong TelemetryStreamInstanceID)
            {
                return TelemetryManager_DestroyTelemetryStreamInstanceByID(TelemetryStreamInstanceID);
            }

            public bool DestroyTelemetryStreamInstance(TelemetryStream TelemetryStreamInstance)
            {
                if (TelemetryStreamInstance == null)
                {
                    return false;
                }

                if (!TelemetryStreamInstance.IsValid())
                {
                    return false;
                }

                bool bResult = TelemetryManager_DestroyTelemetryStreamInstanceByID(TelemetryStreamInstance.GetTelemetryStreamInstanceID());
                // This only clears the local parameter. The caller's wrapper keeps its pointer,
                // and its finalizer will destroy the stream again.
                TelemetryStreamInstance = null;

                return bResult;
            }

            public Telemetry CreateTelemetryInstance()
            {
                Telemetry TelemetryInstance = new Telemetry(TelemetryManager_CreateTelemetryInstance());
                return TelemetryInstance;
            }

            /// <summary>
            /// Same double-ownership concern as for streams: the wrapper's finalizer destroys the
            /// instance.
            /// </summary>
            public Telemetry GetTelemetryInstanceByID(ulong TelemetryInstanceID)
            {
                Telemetry TelemetryInstance = new Telemetry(TelemetryManager_GetTelemetryInstanceByID(TelemetryInstanceID));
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

                if (!TelemetryInstance.IsValid())
                {
                    return false;
                }

                // Destroys by ID, but the wrapper's pointer is left unchanged, so IsValid still
                // returns true afterwards.
                return TelemetryManager_DestroyTelemetryInstanceByID(TelemetryInstance.GetTelemetryInstanceID());
            }

            public void Release()
            {
                TelemetryManager_Release();
            }
        }
    }
}
