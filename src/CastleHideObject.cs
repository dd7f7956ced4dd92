/*
 * Provides a hiding spot that holds one character at a time in kneeling work, built with
 * float.MaxValue as its time and int.MaxValue as its count. RegisterObject adds the spot to
 * TrebuchetAttack, and OnDestroy removes it again when not in the editor. SendCharacter sends an
 * action walking to this transform.
 */
using UnityEngine;

public class CastleHideObject : InteractiveObjectBase
{
    public GameObject SceneModel;

    // Use this for initialization
    void Start ()
    {
        // In the editor only the scene model is shown; nothing else is set up.
        if (SiegeEditorMainController.IsEditor)
        {
            if (SceneModel != null)
            {
                SceneModel.SetActive(true);
            }
            return;
        }  
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (!SiegeEditorMainController.IsEditor && StaticTagFinder.TrebuchetAttack != null)
        {
            StaticTagFinder.TrebuchetAttack.UnregisterCastleHideObject(this);
        }
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting)
        {
            _characterAction = characterAction;

            _interacting = true;
            _characterAction.StartWork(new Work(_workType, Progress, float.MaxValue, int.MaxValue, CharacterInterruptableActivityType.Kneeling,true, enableSpeedUp: InteractiveData != null ? InteractiveData.EnableAcceleration : false), CharacterStateType.Interruptable);
            return true;
        }

        // An occupied spot refuses a second character.
        return false;
    }

    public override void RegisterObject()
    {
        base.RegisterObject();
        StaticTagFinder.TrebuchetAttack.RegisterCastleHideObject(this);
    }

    public void SendCharacter(CharacterAction action)
    {
        action.GoToWork(this.Transform, this);
    }
}
