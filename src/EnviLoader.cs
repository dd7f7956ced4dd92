/*
 * Prepares the hierarchy of a loaded environment model. It assigns transforms to the navcube or
 * models layer, gathers navcube transforms into Navcubes, clears static flags, and can hide the
 * object until a matching node id arrives. Both traversals also cover the root itself, because it
 * is added to the child list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnviLoader : MonoBehaviour
{
    public Transform[] Navcubes;
    private bool _waitingForNodeTrigger;
    private int _nodeId;
    private string _navcuveName = "navcube";
    

    public void SetLayers()
    {
        List<Transform> childs = SiegeModSaver.GetAllChilds(transform);

        childs.Add(transform);
        for(int i=0; i<childs.Count; i++)
        {
            Transform child = childs[i];
            // Objects named exactly "NavCube" go to the navcube layer. Any other object not
            // already on that layer goes to the models layer, so objects already on the navcube
            // layer keep it.
            if(child.gameObject.name == "NavCube" && child.gameObject.layer != OtherConstants.NavcubeLayer)
                child.gameObject.layer = OtherConstants.NavcubeLayer;
            else if(child.gameObject.layer != OtherConstants.NavcubeLayer)
                child.gameObject.layer = OtherConstants.ModelsLayer;
        }
    }
    
    public void CacheNavcubeTransforms()
    {
        List<Transform> childs = SiegeModSaver.GetAllChilds(transform);

        childs.Add(transform);
        List<Transform> navcubeChilds = new List<Transform>();
        for(int i=0; i<childs.Count; i++)
        {
            Transform child = childs[i];
            // A transform counts as a navcube if it is already on the navcube layer, or if its
            // name equals "navcube" ignoring case. Transforms matched by name are also moved onto
            // that layer.
            if(child.gameObject.layer == OtherConstants.NavcubeLayer)
            {
                navcubeChilds.Add(child);
            }
            else if(child.gameObject.name.ToLower().Equals(_navcuveName))
            {
                child.gameObject.layer = OtherConstants.NavcubeLayer;
                navcubeChilds.Add(child);
            }
        }

        Navcubes = navcubeChilds.ToArray();
    }
    public void UnmarkStaticFlag()
    {
        this.gameObject.isStatic = false;
        // Only direct children are cleared, not deeper descendants.
        for(int i=0; i<this.transform.childCount; i++)
        {
            this.transform.GetChild(i).gameObject.isStatic = false;
        }
    }

    public void SetToWaitForExpeditionTrigger(int nodeId)
    {
        // Calls are ignored while already waiting, so the first node id is kept until TryUnlock
        // matches it.
        if(!_waitingForNodeTrigger)
        {
            if(gameObject.activeInHierarchy)
                gameObject.SetActive(false);
            _waitingForNodeTrigger = true;
            _nodeId = nodeId;
        }
    }

    private void TryUnlock(int nodeId)
    {
        // The object is reactivated only for the stored node id; any other id leaves it hidden.
        if(nodeId == _nodeId)
        {
            if(!gameObject.activeInHierarchy)
                gameObject.SetActive(true);
            _waitingForNodeTrigger = false;
        }
    }

    public void SetNodeActivator() { }
}
