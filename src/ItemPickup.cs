/*
 * Gives the local player this pickup's item by kind: a weapon replaces the held slot and is
 * re-equipped, while a utility item or deployable is appended. The pickup destroys itself
 * afterwards, even when the item fits no kind.
 */
using UnityEngine;

public class ItemPickup : MonoBehaviour, IInteractable
{
    public BaseItemSO item;

    public void OnInteract()
    {
        PlayerController player = GameManager.instance.localPlayer;

        if (item is WeaponScriptableObject weapon)
        {
            //it replaces the held weapon
            player.weapons[player.pwc.curWeaponIndex] = weapon;
            player.pwc.ChangeWeapon(player.pwc.curWeaponIndex);
        }
        else if (item is UtilityItemSO utilityItem)
            player.utilityItems.Add(utilityItem);
        else if (item is DeployableSO deployable)
            player.deployables.Add(deployable);

        Destroy(gameObject);
    }
}
