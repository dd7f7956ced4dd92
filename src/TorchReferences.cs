/*
 * Serializable reference to a torch GameObject, held by EquipmentPrefab.
 */
using System;
using UnityEngine;

[Serializable]
public class TorchReferences
{
    public GameObject TorchComponent;
}
