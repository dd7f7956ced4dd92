/*
 * Wraps the native runtime's memory pool functions behind one lazily created shared instance, with
 * each public method forwarding its arguments to a matching native export and returning the result
 * unchanged. Callers can ask how large a pool must be, build a pool from the default or from a
 * custom configuration, ask whether one exists, and release it. The ConstructMemoryPool overloads
 * without a heap start pass IntPtr.Zero in its place. The default overloads share one native entry
 * point, and the custom overloads share another.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CyveVo
{
    namespace CSharpIntegration
    {
        public unsafe class MemoryManager
        {
            /// <summary>
            /// Every import below resolves against this library name, and each bool result or
            /// argument uses the default marshalling as a four-byte integer.
            /// </summary>
            private const string DLLName = "dsruntime";

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool MemoryManager_IsMemoryPoolConstructed();

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool MemoryManager_ConstructMemoryPoolWithDefaultConfiguration(IntPtr HeapStartIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool MemoryManager_ConstructMemoryPoolWithCustomConfiguration(IntPtr MemoryPoolConfig, uint MemoryPoolNum, IntPtr HeapStartIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern uint MemoryManager_GetDefaultMemoryPoolRequiredSize();

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern uint MemoryManager_GetCustomMemoryPoolRequiredSize(IntPtr MemoryPoolConfig, uint MemoryPoolNum);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern void MemoryManager_Release();

            /// <summary>
            /// Set by GetInstance on the first call and cleared only by the finalizer.
            /// </summary>
            static MemoryManager SingletonInstance;

            MemoryManager()
            {
            }

            // Singleton
            public static MemoryManager GetInstance()
            {
                if (SingletonInstance == null)
                {
                    SingletonInstance = new MemoryManager();
                }

                return SingletonInstance;
            }

            // Destructor
            ~MemoryManager()
            {
                // While SingletonInstance refers to this object it stays reachable, so this runs
                // only after that reference is gone or at shutdown. It makes the same native call
                // as Release.
                MemoryManager_Release();
                SingletonInstance = null;
            }

            public bool IsMemoryPoolConstructed()
            {
                return MemoryManager_IsMemoryPoolConstructed();
            }

            // Return true if memory is constructed
            public bool ConstructMemoryPool()
            {
                return MemoryManager_ConstructMemoryPoolWithDefaultConfiguration(IntPtr.Zero);
            }

            // Return true if memory is constructed
            public bool ConstructMemoryPool(IntPtr HeapStartIntPtr)
            {
                return MemoryManager_ConstructMemoryPoolWithDefaultConfiguration(HeapStartIntPtr);
            }

            // Return true if memory is constructed
            public bool ConstructMemoryPool(IntPtr MemoryPoolConfig, uint MemoryPoolNum)
            {
                return MemoryManager_ConstructMemoryPoolWithCustomConfiguration(MemoryPoolConfig, MemoryPoolNum, IntPtr.Zero);
            }

            // Return true if memory is constructed
            public bool ConstructMemoryPool(IntPtr MemoryPoolConfig, uint MemoryPoolNum, IntPtr HeapStartIntPtr)
            {
                return MemoryManager_ConstructMemoryPoolWithCustomConfiguration(MemoryPoolConfig, MemoryPoolNum, HeapStartIntPtr);
            }

            public uint GetMemoryPoolRequiredSize()
            {
                return MemoryManager_GetDefaultMemoryPoolRequiredSize();
            }

            /// <summary>
            /// Takes the same configuration pointer and count as the custom ConstructMemoryPool, so
            /// both calls describe the same pool.
            /// </summary>
            public uint GetMemoryPoolRequiredSize(IntPtr MemoryPoolConfig, uint MemoryPoolNum)
            {
                return MemoryManager_GetCustomMemoryPoolRequiredSize(MemoryPoolConfig, MemoryPoolNum);
            }

            /// <summary>
            /// Does not clear SingletonInstance, so GetInstance keeps returning this same wrapper
            /// afterwards.
            /// </summary>
            public void Release()
            {
                MemoryManager_Release();
            }
        }
    }
}
