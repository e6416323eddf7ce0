// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine
{
    public class Texture : Object {}
    public class Texture2D : Texture {}
    public class RenderTexture : Texture {}
    public enum TextureFormat { ARGB32, RGB24, RGBA32 }
    public class Material : Object {}
    public class Shader : Object {}
    public class Mesh : Object {}
    public class Camera : Behaviour {}
    public class Renderer : Component {}
    public class SkinnedMeshRenderer : Renderer {}
    public class LineRenderer : Renderer {}
    public class TrailRenderer : Renderer {}
    public class ParticleRenderer : Renderer {}
    public class MeshFilter : Component {}
    public class ParticleSystem : Component {}
    public class ParticleEmitter : Component {}
    public class AudioSource : Behaviour {}
    public class AudioClip : Object {}
    public static class AudioListener {}
    public class GUIElement : Behaviour {}
    public class GUITexture : GUIElement {}
    public class GUIText : GUIElement {}
    public class Skybox : Behaviour {}
    public static class GL {}
    public static class Graphics {}
}
