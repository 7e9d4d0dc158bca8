//stand-in for Unity's packages: Input System, Mathematics and Animation Rigging
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        object value;
        public InputValue(object value) => this.value = value;
        public bool isPressed => Get<float>() >= 0.5f;
        /// <summary>
        /// A value of another type yields default here, so a Vector2 reads as not pressed; Input
        /// System's Get throws on a type mismatch.
        /// </summary>
        public T Get<T>() => value is T t ? t : default;
    }

    public class PlayerInput : MonoBehaviour
    {
        //what a device does, as "Send Messages"
        public void Send(string action, object value)
        {
            if (enabled)
                gameObject.SendMessage("On" + action, new InputValue(value));
        }
    }
}

namespace UnityEngine.Animations.Rigging
{
    public class ChainIKConstraint : MonoBehaviour
    {
        public float weight = 1;
    }
}

namespace Unity.Mathematics
{
    public struct float3
    {
        public Vector3 value;
        public static implicit operator float3(Vector3 v) => new float3 { value = v };
    }

    public struct quaternion
    {
        public Quaternion value;
        public static quaternion LookRotationSafe(float3 forward, float3 up) => new quaternion { value = Quaternion.LookRotation(forward.value, up.value) };
        public static implicit operator Quaternion(quaternion q) => q.value;
    }
}
