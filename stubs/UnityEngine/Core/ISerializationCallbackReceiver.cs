// Stand-in for the engine's UnityEngine.ISerializationCallbackReceiver: an object that turns its
// state into serializable fields before the engine reads them (OnBeforeSerialize) and rebuilds it
// after the engine has written them (OnAfterDeserialize). Instantiate's copy and JsonUtility call it.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
