/*
 * Added to each spawned equipment preview. It remembers its spawn position, keeps the part and its
 * name, and spins one degree around Y every frame. Select, unequip and preview requests are
 * forwarded to subscribers as events carrying this component. Init must run before any event
 * fires, since the handlers read EqPart.
 */
using UnityEngine;
using System;

public class EqPrefabPreview : MonoBehaviour
{
    public EquipmentPrefab EqPart
    {
        get;
        private set;
    }
    public string EqPartName
    {
        get; private set;
    }
    public event Action<EqPrefabPreview> OnEqPartSelected, OnEqPartUnequiped, OnEqPartPreviewed;
    private Vector3 _spawnPos;

    public void Init(EquipmentPrefab eqPart)
    {
        _spawnPos = transform.position;
        EqPart = eqPart;
        EqPartName = EqPart.name;
        EqPart.BringBackRig();
    }
    public void Select()
    {
        Debug.Log("Selecting: " + EqPartName);
        if (OnEqPartSelected != null)
        {
            OnEqPartSelected(this);
        }
    }
    public void UnEquip()
    {
        if (OnEqPartUnequiped != null)
        {
            OnEqPartUnequiped(this);
        }
    }
    public void ShowPreview()
    {
        if (OnEqPartPreviewed != null)
        {
            OnEqPartPreviewed(this);
        }
    }
    public void BackToSpawnPos()
    {
        transform.position = _spawnPos;
    }
    void Update()
    {
        gameObject.transform.Rotate(0, 1, 0);
    }
}
