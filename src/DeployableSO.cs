using UnityEngine;

[CreateAssetMenu(fileName = "NewDeployable", menuName = "Game Content/Deployable", order = 3)]
public class DeployableSO : BaseItemSO
{
    public GameObject deployablePrefab;
}
