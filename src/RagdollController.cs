/*
 * Switches between animation and physics. Ragdoll disables the Animator and makes every Rigidbody
 * here and in the children non-kinematic; deactivating reverses both.
 */
using UnityEngine;

public class RagdollController : MonoBehaviour
{
    public void ActivateRagdoll() => SetRagdoll(true);
    public void DeactivateRagdoll() => SetRagdoll(false);
    void SetRagdoll(bool isRagdoll)
    {
        GetComponent<Animator>().enabled = !isRagdoll;
        foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
            body.isKinematic = !isRagdoll;
    }
}
