/*
 * Holds inspector-assigned animator override controllers, one for each weapon and shield
 * combination, for other components to read. Nothing here chooses or applies a controller.
 */
using UnityEngine;

public class AnimatorReferences : MonoBehaviour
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
}
