/*
 * Moves only on the server. Each frame it casts ahead exactly this frame's travel, 0.5 units at
 * speed 30 and 1/60 s. A hit damages any IHealth on the struck root and destroys the projectile;
 * otherwise it steps forward.
 */
using UnityEngine;
using Unity.Netcode;

public class Projectile : NetworkBehaviour
{
    public Vector3 velocity;
    public float damage;
    public ulong originID;

    void Update()
    {
        if (!IsServer)
            return;

        RaycastHit hit;
        if (Physics.Raycast(transform.position, velocity, out hit, velocity.magnitude * Time.deltaTime))
        {
            IHealth target = hit.transform.root.GetComponent<IHealth>();
            if (target != null)
                target.TakeDamage(damage, originID, true);
            Destroy(gameObject);
        }
        else
            transform.position = transform.position + velocity * Time.deltaTime;
    }
}
