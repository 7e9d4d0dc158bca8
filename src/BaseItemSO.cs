/*
 * Empty base type that lets pickups hold any kind of item.
 */
using UnityEngine;

public class BaseItemSO : ScriptableObject
{
}
