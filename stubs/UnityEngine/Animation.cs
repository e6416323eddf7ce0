// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine
{
    public sealed class Animation : Behaviour, System.Collections.IEnumerable { public System.Collections.IEnumerator GetEnumerator() { return null; } }
    public sealed class AnimationState {}
    public sealed class AnimationClip : Object {}
    public sealed class AnimationEvent {}
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum QueueMode { CompleteOthers, PlayNow }
    public enum PlayMode { StopSameLayer, StopAll }
    public class Collider : Component {}
    public class BoxCollider : Collider {}
    public class SphereCollider : Collider {}
    public class CapsuleCollider : Collider {}
    public class CharacterController : Collider {}
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public static class Physics {}
    public struct RaycastHit {}
}
