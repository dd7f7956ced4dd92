/*
 * Wraps one native telemetry stream pointer for sending and receiving raw data. Connect opens it
 * to a host and port given as strings, Send pushes a string or a whole byte array, Receive fills a
 * caller buffer, and Shutdown and IsActive act on the same connection. Every call forwards the
 * stored pointer unchanged. The finalizer destroys the stream by pointer unless TelemetryManager
 * has suppressed it.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CyveVo
{
    namespace CSharpIntegration
    {
        public unsafe class TelemetryStream
        {
            private const string DLLName = "dsruntime";

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern ulong TelemetryStream_GetTelemetryStreamInstanceID(IntPtr TelemetryStreamIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryStream_Connect(IntPtr TelemetryStreamIntPtr, string IPAddress, string Port, bool bUseTCPProtocol);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryStream_SendString(IntPtr TelemetryStreamIntPtr, string Message);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryStream_SendBuffer(IntPtr TelemetryStreamIntPtr, byte[] MessageBuffer, uint MessageSize);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern int TelemetryStream_Receive(IntPtr TelemetryStreamIntPtr, byte[] ReceiveBuffer, uint BufferSize);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryStream_Shutdown(IntPtr TelemetryStreamIntPtr);

            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryStream_IsActive(IntPtr TelemetryStreamIntPtr);

            /// <summary>
            /// The same native export TelemetryManager imports, declared here so the finalizer can
            /// reach it.
            /// </summary>
            [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
            static extern bool TelemetryManager_DestroyTelemetryStreamInstance(IntPtr TelemetryStreamIntPtr);

            IntPtr TelemetryStreamImplIntPtr;

            public TelemetryStream(IntPtr InTelemetryStreamImplIntPtr)
            {
                TelemetryStreamImplIntPtr = InTelemetryStreamImplIntPtr;
            }

            // Destructor
            ~TelemetryStream()
            {
                TelemetryManager_DestroyTelemetryStreamInstance(TelemetryStreamImplIntPtr);
                // Cleared after destruction so that IsValid turns false.
                TelemetryStreamImplIntPtr = IntPtr.Zero;
            }

            public ulong GetTelemetryStreamInstanceID()
            {
                return TelemetryStream_GetTelemetryStreamInstanceID(TelemetryStreamImplIntPtr);
            }

            /// <summary>
            /// The address and port go over as strings, and the protocol flag as a four-byte bool.
            /// </summary>
            public bool Connect(string IPAddress, string Port, bool bUseTCPProtocol)
            {
                return TelemetryStream_Connect(TelemetryStreamImplIntPtr, IPAddress, Port, bUseTCPProtocol);
            }

            public bool Send(string Message)
            {
                return TelemetryStream_SendString(TelemetryStreamImplIntPtr, Message);
            }

            public bool Send(byte[] MessageBuffer)
            {
                // The length comes from the array, so the whole buffer is sent: a 16-byte array
                // passes MessageSize 16, and a null array throws here before the native call.
                return TelemetryStream_SendBuffer(TelemetryStreamImplIntPtr, MessageBuffer, (uint)MessageBuffer.Length);
            }

            public int Receive(byte[] ReceiveBuffer, uint BufferSize)
            {
                // BufferSize is passed separately from the array's length, so callers keep it no
                // larger than ReceiveBuffer.Length, and the int result is returned without
                // interpretation.
                return TelemetryStream_Receive(TelemetryStreamImplIntPtr, ReceiveBuffer, BufferSize);
            }

            public bool Shutdown()
            {
                return TelemetryStream_Shutdown(TelemetryStreamImplIntPtr);
            }

            public bool IsActive()
            {
                return TelemetryStream_IsActive(TelemetryStreamImplIntPtr);
            }

            public bool IsValid()
            {
                // Checks only the pointer and says nothing about connection state, which IsActive
                // asks native code for.
                return TelemetryStreamImplIntPtr != IntPtr.Zero;
            }
        }
    }
}
