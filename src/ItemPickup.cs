using UnityEngine;
using Unity.Netcode;

public class ItemPickup : MonoBehaviour, IInteractable
{
    public BaseItemSO item;

    public void OnInteract()
    {
        //the local player is the one interacting
        PlayerController player = GameManager.instance.players[(int)NetworkManager.Singleton.LocalClientId];

        if (item is WeaponScriptableObject weapon)
        {
            //an empty slot takes it, else it replaces the held weapon
            int slot = player.weapons.IndexOf(null);
            if (slot < 0)
                slot = player.pwc.curWeaponIndex;
            player.weapons[slot] = weapon;
            player.pwc.ChangeWeapon(slot);
        }
        else if (item is UtilityItemSO utilityItem)
            player.utilityItems.Add(utilityItem);
        else if (item is DeployableSO deployable)
            player.deployables.Add(deployable);

        Destroy(gameObject);
    }
}
