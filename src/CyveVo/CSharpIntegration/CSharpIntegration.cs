/*
 * Exposes three process-wide singletons that forward calls to native exports of the dsruntime
 * library through P/Invoke with the Cdecl convention. AssertHandler and LogHandler each turn a
 * managed delegate into a native function pointer and register it with the library as the global
 * callback. HTTPManager passes its initialization flag straight through and returns the native
 * result. GetInstance creates each instance on its first call and returns the same one afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace CyveVo.CSharpIntegration
{
    public class AssertHandler
    {
        public delegate void AssertDelegate(string Condition, string FunctionName, string FileName, uint Line, string AssertMessage);
        public delegate void LogDelegate(string LogChannelName, string LogMessage);

        private const string DLLName = "dsruntime";
        private static AssertHandler SingletonInstance;

        private AssertHandler()
        {

        }

        public static AssertHandler GetInstance()
        {
            if (SingletonInstance == null)
                SingletonInstance = new AssertHandler();

            return SingletonInstance;
        }

        ~AssertHandler()
        {
            SingletonInstance = null;
        }

        /// <summary>
        /// Marshal.GetFunctionPointerForDelegate yields a pointer that stays callable only while
        /// the delegate object is reachable. This method keeps no reference to it, so the caller
        /// has to hold the delegate for as long as native code may call it.
        /// </summary>
        public void SetGlobalAssertCallback(AssertHandler.AssertDelegate AssertCallbackDelegate)
        {
            AssertHandler_SetGlobalAssertCallback(Marshal.GetFunctionPointerForDelegate(AssertCallbackDelegate));
        }

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AssertHandler_SetGlobalAssertCallback(IntPtr AssertCallbackIntPtr);
    }


    public class HTTPManager
    {
        private const string DLLName = "dsruntime";
        private static HTTPManager SingletonInstance;

        private HTTPManager()
        {

        }

        public static HTTPManager GetInstance()
        {
            if (SingletonInstance == null)
                SingletonInstance = new HTTPManager();

            return SingletonInstance;
        }

        ~HTTPManager()
        {
            SingletonInstance = null;
        }

        /// <summary>
        /// Returns whatever the native HTTPManager_Initialize reports. The bool argument and result
        /// use default P/Invoke bool marshaling, a 4-byte Win32 BOOL.
        /// </summary>
        public bool Initialize(bool bInternalInitialization)
        {
            return HTTPManager_Initialize(bInternalInitialization);
        }

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool HTTPManager_Initialize(bool bInternalInitialization);
    }


    public class LogHandler
    {
        public delegate void LogDelegate(string LogChannelName, string LogMessage);

        private const string DLLName = "dsruntime";
        private static LogHandler SingletonInstance;

        private LogHandler()
        {

        }

        public static LogHandler GetInstance()
        {
            if (SingletonInstance == null)
                SingletonInstance = new LogHandler();

            return SingletonInstance;
        }

        ~LogHandler()
        {
            SingletonInstance = null;
        }

        /// <summary>
        /// The same pointer rule as the assert callback applies: the caller must keep the delegate
        /// referenced while native code can still log through it.
        /// </summary>
        public void SetGlobalLogCallback(LogHandler.LogDelegate LogCallbackDelegate)
        {
            LogHandler_SetGlobalLogCallback(Marshal.GetFunctionPointerForDelegate(LogCallbackDelegate));
        }

        [DllImport(DLLName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LogHandler_SetGlobalLogCallback(IntPtr LogCallbackIntPtr);
    }
}
