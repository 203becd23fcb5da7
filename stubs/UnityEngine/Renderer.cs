// Stand-in for the Unity engine's renderers (no engine here): nothing is drawn; a renderer only has
// bounds (a unit box scaled and turned by its transform) for the camera's visibility messages.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled = true;

        public Bounds bounds { get { return Collider.Box(transform, Vector3.zero, Vector3.one); } }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
    }
}
