/*
 * Exposes one native call, initialization of the online platform layer, through a lazily created
 * shared instance whose Initialize passes its flag straight through and returns the native result.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace CyveVo
{
    namespace CSharpIntegration
    {
        public unsafe class OnlinePlatformManager
        {
            private const string DLLName = "dsruntime";

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool OnlinePlatformManager_Initialize(bool bInternalInitialization);

            /// <summary>
            /// Filled on the first GetInstance call.
            /// </summary>
            static OnlinePlatformManager SingletonInstance;

            OnlinePlatformManager()
            {
            }

            // Singleton
            public static OnlinePlatformManager GetInstance()
            {
                if (SingletonInstance == null)
                {
                    SingletonInstance = new OnlinePlatformManager();
                }

                return SingletonInstance;
            }

            // Destructor
            ~OnlinePlatformManager()
            {
                // Unlike the memory and telemetry managers, this finalizer releases nothing native
                // and only clears the shared reference.
                SingletonInstance = null;
            }

            public bool Initialize(bool bInternalInitialization)
            {
                return OnlinePlatformManager_Initialize(bInternalInitialization);
            }
        }
    }
}
