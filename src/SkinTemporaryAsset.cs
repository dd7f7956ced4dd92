using UnityEngine;

/// <summary>
/// Asset of skins kept while they are being edited, beside the SkinDatabaseAsset. The code only
/// holds a reference to it, so it declares no data.
/// </summary>
public class SkinTemporaryAsset : ScriptableObject
{
}
