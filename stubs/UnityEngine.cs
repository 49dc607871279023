// Stand-in for the Unity engine, NOT the engine: the game's files name these namespaces in `using` lines.
// Each namespace holds one placeholder type that the code never uses.
namespace UnityEngine
{
	/// <summary>
	/// Holds none of Unity's own types, so code using one does not compile against this stub.
	/// </summary>
	internal static class UnityEngineStandIn { }
}

namespace UnityEngine.UI
{
	internal static class UnityEngineUiStandIn { }
}

namespace UnityEngine.SceneManagement
{
	internal static class UnityEngineSceneManagementStandIn { }
}

namespace UnityEngine.EventSystems
{
	internal static class UnityEngineEventSystemsStandIn { }
}

namespace UnityEngine.Audio
{
	internal static class UnityEngineAudioStandIn { }
}
