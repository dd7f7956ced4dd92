/*
 * Lets a character kill an animal: StartInteraction holds the animal and starts a
 * non-interruptable job of KillingTime. FinishWork then swaps the animal for a carcass pile or a
 * dead-animal object and opens the pile for the same character. The component and its AnimalAI
 * refer to each other, linked in Start. _characterAction and _interacting mark the one active
 * interaction, and both BreakWork paths release the animal and clear them so the animal can be
 * used again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalObject : InteractiveObjectBase
{
    public string AnimalName;
    public AnimalAI AnimalAI;
    public GameObject AnimaUIPrefab;
    public float KillingTime = 10;
    public PileObject KilledAnimalPrefab;
    public GameObject DiedAnimalPrefab;
    public GameObject EggsPrefab;

    [HideInInspector]
    public Transform UIHolder;

    public List<RandomValue> RandomizeBoundaries = new List<RandomValue>();

    Item _feedingItem;

    /// <summary>
    /// KillAnimal(true) returns a pile only when the animal was fed enough; on null the work is
    /// still broken but nothing is opened.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction)
    {
        PileObject _pile = KillAnimal(true);
        _characterAction.BreakWork();
        if (_pile != null)
        {
            _pile.StartInstantInteraction(characterAction);
        }
    }

    private void OnDestroy()
    {
        BreakWork();
        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
        {
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        }
    }

    /// <summary>
    /// If characters are not ready yet, visibility registration waits for the
    /// OnCharactersInitialized event.
    /// </summary>
    void Start()
    {
        _workType = WorkType.Killing;
        AnimalAI.AnimalObject = this;

        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }
    }

    /// <summary>
    /// A second call while an interaction is running returns false and changes nothing.
    /// Acceleration is on only when InteractiveData exists and enables it.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting)
        {
            _characterAction = characterAction;
            _interacting = true;
            AnimalAI.HoldAnimal();
            _characterAction.StartWork(new Work(WorkType, Progress, KillingTime, 1, CharacterInterruptableActivityType.Gathering,
                infinityWork: false, showBar: true, showCounter: false, interruptable: false, showProgress: true,
                false, CharacterEmotionActivityType.NONE, 1f, InteractiveData != null && InteractiveData.EnableAcceleration), CharacterStateType.Interruptable);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Acts only for the character that owns the work; calls from any other CharacterAction are
    /// ignored.
    /// </summary>
    public override void BreakWork(CharacterAction characterAction)
    {
        if (_characterAction == characterAction)
        {
            StopAllCoroutines();
            AnimalAI.ReleaseAnimal();
            _interacting = false;
            _characterAction = null;
        }
    }

    /// <summary>
    /// Also tells the owning character to break its work; does nothing when no character is
    /// assigned.
    /// </summary>
    public override void BreakWork()
    {
        if (_characterAction != null)
        {
            _characterAction.BreakWork();
            AnimalAI.ReleaseAnimal();
            _interacting = false;
            _characterAction = null;
        }
    }

    public void SetFeedItemAndGoToWork(Item item)
    {
        StaticTagFinder.UnitsManager.SelectedCharacterAction.ActionNumberChoosen = 0;
        _feedingItem = item;
        SendSelectedCharacterToWork();
    }

    internal void SpawnItems()
    {
        if (EggsPrefab != null)
        {
            Instantiate(EggsPrefab, transform.position, Quaternion.identity);

        }
    }

    /// <summary>
    /// The local variable shadows the _characterAction field, so the field is not set here; the
    /// result is always true.
    /// </summary>
    public override bool SendSelectedCharacterToWork()
    {
        CharacterAction _characterAction = StaticTagFinder.UnitsManager.SelectedCharacterAction;

        _characterAction.GoToWork(Transform, this);
        _characterAction.FollowObject(gameObject);
        _characterAction.ForceSprint();
        _characterAction.ActionNumberChoosen = 0;

        return true;
    }

    /// <summary>
    /// Example: killed with FeedLevel 50 spawns KilledAnimalPrefab 4 units up and returns it.
    /// FeedLevel 30 or less, or killed false, spawns DiedAnimalPrefab and returns null. The AI's
    /// game object is destroyed either way.
    /// </summary>
    public PileObject KillAnimal(bool killed)
    {
        PileObject _hungerPile = null;

        if (killed && AnimalAI.FeedLevel > 30)
        {

            _hungerPile = Instantiate(KilledAnimalPrefab, transform.position + new Vector3(0, 4, 0), Quaternion.Euler(0, 0, 0));
        }
        else
        {
            Instantiate(DiedAnimalPrefab, transform.position + new Vector3(0, 4, 0), Quaternion.Euler(0, 0, 0));
        }

        Destroy(AnimalAI.gameObject);
        return _hungerPile;
    }

    /// <summary>
    /// Option 0 starts interruptable feeding for FeedTime and option 1 interruptable killing for
    /// KillTime. Any other value starts no work but still holds the animal and sets the gathering
    /// state.
    /// </summary>
    protected virtual void SetWorkOptionAndStartInteracting(int workOption)
    {
        if (workOption == 0)
        {
            _workType = WorkType.Feeding;
            _characterAction.StartWork(new Work(_workType, Progress, InteractiveConstants.FeedTime, 1, CharacterInterruptableActivityType.Gathering,
            infinityWork: false, showBar: true, showCounter: false, interruptable: true, showProgress: true,
            false, CharacterEmotionActivityType.NONE, 1f, InteractiveData != null && InteractiveData.EnableAcceleration), CharacterStateType.Interruptable);
        }
        else if (workOption == 1)
        {
            _workType = WorkType.Killing;
            _characterAction.StartWork(new Work(_workType, Progress, InteractiveConstants.KillTime, 1, CharacterInterruptableActivityType.Gathering,
            infinityWork: false, showBar: true, showCounter: false, interruptable: true, showProgress: true,
            false, CharacterEmotionActivityType.NONE, 1f, InteractiveData != null && InteractiveData.EnableAcceleration), CharacterStateType.Interruptable);
        }

        StopCoroutine(FollowAnimal(_characterAction));
        AnimalAI.HoldAnimal();
        _characterAction.MecanimController.SetActivityStateWithActionType(CharacterInterruptableActivityType.Gathering, CharacterStateType.Interruptable);
        _characterAction.Character.CallOnCharacterStateChanged();
    }

    /// <summary>
    /// Re-targets the character's navmesh agent at the animal every FollowDelay until an
    /// interaction begins.
    /// </summary>
    protected IEnumerator FollowAnimal(CharacterAction characterAction)
    {
        while (_interacting == false)
        {
            NavmeshController.SetDestinationIfDifferent(transform.position, characterAction.NavMeshAgent);
            yield return WaitConstants.FollowDelay;
        }
    }

    void FeedComplete()
    {
        Inventory _inventory = _characterAction.Character.Equipment.Backpack;

        _inventory.RemoveOneItem(_feedingItem);
        AnimalAI.FeedEnd();
        Debug.Log("feed complete. item: " + _feedingItem.ToString());

    }
}
