/*
 * Item whose prefab GameManager.DeployDeployable instantiates at a given position.
 */
using UnityEngine;

public class DeployableSO : BaseItemSO
{
    public GameObject deployablePrefab;
}
