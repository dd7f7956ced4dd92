/*
 * Serializable pairing of an id and name with a scene GameObject; ApplyData copies stored position
 * and rotation onto it.
 */
using System;
using UnityEngine;


[Serializable]
public class ObjectsSceneData
{
    public int Id;
    public string Name;
    public GameObject GO;
    public bool AddToPalette = true;

    public void ApplyData(ObjectBaseData data)
    {
        GO.transform.position = data.Position.ToVector3();
        GO.transform.rotation = data.Rotation.ToQuaternion();
    }
}
