// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine
{
    public class Object {}
    public sealed class GameObject : Object {}
    public class Component : Object {}
    public class Transform : Component, System.Collections.IEnumerable { public System.Collections.IEnumerator GetEnumerator() { return null; } }
    public class Behaviour : Component {}
    public class MonoBehaviour : Behaviour {}
    public class ScriptableObject : Object {}
    public sealed class Coroutine : YieldInstruction {}
    public class YieldInstruction {}
    public sealed class WaitForSeconds : YieldInstruction {}
    public sealed class WaitForEndOfFrame : YieldInstruction {}
    public sealed class WaitForFixedUpdate : YieldInstruction {}
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum HideFlags { None }
    public sealed class RequireComponent : System.Attribute { public RequireComponent(System.Type type) {} }
    public sealed class SerializeField : System.Attribute {}
    public sealed class HideInInspector : System.Attribute {}
    public sealed class AddComponentMenu : System.Attribute { public AddComponentMenu(string menuName) {} }
    public sealed class RangeAttribute : System.Attribute {}
    public struct LayerMask {}
}
