// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine
{
    public struct Vector2 {}
    public struct Vector3 {}
    public struct Vector4 {}
    public struct Quaternion {}
    public struct Matrix4x4 {}
    public struct Rect {}
    public struct Color {}
    public struct Color32 {}
    public struct Resolution {}
    public struct Bounds {}
    public struct Ray {}
    public static class Mathf {}
    public static class Random {}
    public class AnimationCurve {}
    public struct CombineInstance {}
    public enum Space { World, Self }
}
