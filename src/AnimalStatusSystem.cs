/*
 * Owns one floating status widget per animal, created from the UI manager's prefab on first need
 * and attached to this transform; death hides it.
 */
using UnityEngine;

public class AnimalStatusSystem : AiSystemBase
{
    private UiAnimalStatus _status;
    private AnimalAgentManager animalManager_;
    protected AnimalAgentManager _animalManager { get { return this.animalManager_ ?? (this.animalManager_ = this._manager as AnimalAgentManager); } }

    protected override void Setup()
    {
        // The null check lets ShowStatus and HideStatus call Setup each time without creating a
        // second widget.
        if (_status == null)
        {
            this._status = UnityEngine.Object.Instantiate<UiAnimalStatus>(UiManager.Instance.UiAnimalStatus);
            this._status.Setup(transform);
        }
    }

    protected override void Dead()
    {
        HideStatus();
    }

    public void ShowStatus()
    {
        Setup();
        _status.Show();
    }

    public void HideStatus()
    {
        Setup();
        _status.Hide();
    }
}
