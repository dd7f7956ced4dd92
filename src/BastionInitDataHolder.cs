/*
 * An editor-creatable asset that holds the bastion tuning and two background colors for the
 * item-pack UI.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BastionInitData", menuName = "ScriptableObjects/BastionInitData")]
public class BastionInitDataHolder : ScriptableObject
{
    public BastionInitData BastionInitData;
    public Color ItemsPackBackgroundColor;
    public Color HeadersBackgroundColor;
}
