/*
 * Editor-created asset holding one animator override controller per weapon setup, with shield
 * variants for one-handed, dagger and fists, plus the isRandomS50Ptaki flag; the fields are filled
 * in the asset, not by code here.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Player runtime animator controllers", menuName = "RuntimeAnimatorControllers", order = 1)]
public class RuntimeAnimatorControllers : ScriptableObject
{
    public AnimatorOverrideController OneHandedAnimator;
    public AnimatorOverrideController OneHandedWithShieldAnimator;
    public AnimatorOverrideController TwoHandedAnimator;
    public AnimatorOverrideController TwoHandedAxeAnimator;
    public AnimatorOverrideController DaggerAnimator;
    public AnimatorOverrideController DaggerWithShieldAnimator;
    public AnimatorOverrideController FistsAnimator;
    public AnimatorOverrideController FistsWithShieldAnimator;
    public AnimatorOverrideController BowAnimator;

    public bool isRandomS50Ptaki;
}
