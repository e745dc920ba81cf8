// Stand-in for Unity's ISerializationCallbackReceiver: JsonUtility calls it around (de)serializing.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
