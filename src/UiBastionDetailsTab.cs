using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Hover panel of one bastion bar (fortifications, armament or victualling) listing every item
/// pack under its translated name, with one row per item showing the amount the bastion would have
/// once the bastion box is sent. Init must run before Refresh, which replays it with the packs
/// stored then; the packs are live objects of the bastion data, so a refresh shows their current
/// amounts.
/// </summary>
public class UiBastionDetailsTab : MonoBehaviour
{
    public Transform ItemsHolder;
    public TextMeshProUGUI PackHeaderPrefab;
    public UiBastionDetailsItem UiBastionDetailsItemPrefab;

    private BastionDetailsTab _tab;
    private BastionItemPackInGame[] _packs;
    private BastionItemPackInGame[] _changedPacks;
    private readonly List<GameObject> _rows = new List<GameObject>();
    private bool _soldiersInjuredInOnePack;

    public bool IsActive { get; private set; }

    public void Init(BastionDetailsTab tab, BastionItemPackInGame[] packs, BastionItemPackInGame[] changedPacks)
    {
        _tab = tab;
        _packs = packs;
        _changedPacks = changedPacks;

        ClearRows();

        for (int i = 0; i < _packs.Length && i < _changedPacks.Length; i++)
        {
            BastionItemPackInGame pack = _packs[i];
            BastionItemPackInGame changedPack = _changedPacks[i];

            if (PackHeaderPrefab != null)
            {
                TextMeshProUGUI header = Instantiate(PackHeaderPrefab, ItemsHolder);
                header.text = LanguageManager.Translate(pack.NameTag);
                _rows.Add(header.gameObject);
            }

            for (int j = 0; j < pack.BastionItems.Length && j < changedPack.BastionItems.Length; j++)
            {
                UiBastionDetailsItem row = Instantiate(UiBastionDetailsItemPrefab, ItemsHolder);
                row.Init(pack.BastionItems[j], changedPack.BastionItems[j]);
                _rows.Add(row.gameObject);
            }
        }

        CheckSoldiersInjuredInOnePack();
    }

    public void Refresh()
    {
        Init(_tab, _packs, _changedPacks);
    }

    public void SetActive(bool state)
    {
        IsActive = state;
        gameObject.SetActive(state);
    }

    /// <summary>
    /// Items whose maximum grows with the defenders but counts only healthy ones can hold more
    /// than the wounded garrison may use. The bastion window is told once when that starts in
    /// any pack of this tab, and again only after it has stopped.
    /// </summary>
    private void CheckSoldiersInjuredInOnePack()
    {
        bool injured = false;
        for (int i = 0; i < _changedPacks.Length && !injured; i++)
        {
            BastionItemInGame[] items = _changedPacks[i].BastionItems;
            for (int j = 0; j < items.Length; j++)
            {
                BastionItemInGame item = items[j];
                if (item.MultiplyAmountByDefenders && !item.CountWoundedDefenders && item.Amount > item.GetMaxAmountCountingDefenders())
                {
                    injured = true;
                    break;
                }
            }
        }

        if (injured && !_soldiersInjuredInOnePack)
        {
            UiWindowBastion window = SiegeEditorMainController.IsEditor ? EditorSTF.UiEditorManager.UiWindowBastion : StaticTagFinder.BastionManager.UiWindow;
            if (window != null)
            {
                window.OnTabSoldiersInjuredInOnePack(_tab);
            }
        }

        _soldiersInjuredInOnePack = injured;
    }

    private void ClearRows()
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            Destroy(_rows[i]);
        }

        _rows.Clear();
    }
}
