// Stand-in for UnityEngine.ISerializationCallbackReceiver: called around JsonUtility, asset loading and Instantiate.
namespace UnityEngine
{
	/// <summary>Lets an object adjust itself around serialization (JsonUtility, asset loading, Instantiate).</summary>
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}
}
