// Stand-in for Sirenix.OdinInspector's SerializedMonoBehaviour: a MonoBehaviour whose dictionaries
// the host fills, as Odin's serializer would from the scene.
using UnityEngine;

namespace Sirenix.OdinInspector
{
	public class SerializedMonoBehaviour : MonoBehaviour
	{
	}
}
