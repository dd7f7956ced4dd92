/*
 * Resolves a melee hit against a target and holds this participant's aggro state. The Aggro setter
 * always goes through an overridable hook. Attack, block and stun behaviour are empty virtual
 * methods for subclasses to supply.
 */
using System.Collections;
using UnityEngine;

public class CombatParticipant : MonoBehaviour
{
    public bool usingAltAttack;

    protected bool aggro_;
    protected int _instanceId;
    private bool _instanceIdCached;

    public bool Aggro {
        get => aggro_;
        set => SetAiAggro(value);
    }

    public virtual void TryApplyingMeleeDamage() { }
    public virtual void TryBlockingDamage() { }
    public virtual IEnumerator GetStun() => null;

    /// <summary>
    /// A target whose Mecanim controller is holding a block takes no damage: it plays its block
    /// reaction, and the attacker is sent back to the armed state. A target without a controller
    /// always takes the damage. The stun coroutine comes from this participant's GetStun but runs
    /// on the target's participant. It only runs with the alt attack, and only if the target
    /// survives the hit.
    /// </summary>
    public virtual void ApplyMeleeDamage(FightTarget target, float damage, bool wasThisAssasination, FightTarget attacker)
    {
        if (target.MecanimControllerOfFightTarget != null) {
            if (target.MecanimControllerOfFightTarget.CurrentActivityStateType != CharacterStateType.BlockHold) {
                target.ChangeHitPoints(attacker, damage);

                if (target.IsAlive && usingAltAttack)
                    target.MecanimControllerOfFightTarget.CombatParticipant.StartCoroutine(GetStun());

                target.MecanimControllerOfFightTarget.MobFxManager.MobDamageReceivedByWeaponTypeSound(
                    GV.EquipmentType.OneHanded, GV.EquipmentSpecyficType.Axe, 0);
            }
            else {
                target.MecanimControllerOfFightTarget.ReceivedHitInBlock();
                attacker.MecanimControllerOfFightTarget.RequestActivityState(CharacterStateType.Armed);

                Debug.Log("Jebłem w blok");
            }
        }
        else target.ChangeHitPoints(attacker, damage);
    }

    /// <summary>
    /// Overrides can react to aggro changes, because every assignment to Aggro is routed here.
    /// </summary>
    protected virtual void SetAiAggro(bool value) => aggro_ = value;
}
