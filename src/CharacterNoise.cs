/*
 * Draws expanding noise spheres that show how loud a character currently is. Character, movement,
 * castle and death events feed UpdateNoiseState, which picks None, Small or Big. SetNoiseSphere
 * turns that choice into a looping coroutine. Each interval the loop starts a sequence, and each
 * sequence spawns spheres that grow from zero to a maximum size while fading in and out. Sphere
 * renderers come from a per-component pool under one parent object, which is destroyed with the
 * component. Changes into walking wait for the second-click delay before the state is recomputed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Look and timing of one sphere. The constructor fills in Time 0.7, MaxSize 75 and AlphaMultiplier
/// 1, which SetNoiseSphere and NoiseSphereSequence overwrite as needed.
/// </summary>
[System.Serializable]
public struct NoiseSphereSettings
{
    public Color Color;
    public Color SecondaryColor;
    public float FadeInLength;
    public float FadeOutLength;
    public float Time;
    public float MaxSize;
    public float AlphaMultiplier;
    
    public NoiseSphereSettings(Color color, Color secondaryColor, float fadeInTime, float fadeOutTime)
    {
        Color = color;
        SecondaryColor = secondaryColor;
        FadeInLength = fadeInTime;
        FadeOutLength = fadeOutTime;
        Time = 0.7f;
        MaxSize = 75;
        AlphaMultiplier = 1f;
    }
}

/// <summary>
/// One step of a sphere sequence: wait Interval seconds after the previous step, then spawn a
/// sphere whose alpha is scaled by AlphaMultiplier.
/// </summary>
[System.Serializable]
public struct NoiseSphereSequenceSettings {
    public float AlphaMultiplier;
    public float Interval;

    public NoiseSphereSequenceSettings(float interval, float alphaMultiplier) {
        Interval = interval;
        AlphaMultiplier = alphaMultiplier;
    }
}

public class CharacterNoise : MonoBehaviour
{
    private static Mesh _defaultNoiseSphereMesh;
    private static Material _defailtNoiseSphereMaterial;

    /// <summary>
    /// Loaded from Resources on first use and cached in a static shared by all instances; it is
    /// loaded again if the cached reference becomes null.
    /// </summary>
    public static Mesh DefaultNoiseSphereMesh
    {
        get
        {
            if (_defaultNoiseSphereMesh == null)
            {
                _defaultNoiseSphereMesh = Resources.Load<Mesh>("NoiseIcosphere");
            }

            return _defaultNoiseSphereMesh;
        }
    }

    public static Material DefaultNoiseSphereMaterial
    {
        get
        {
            if (_defailtNoiseSphereMaterial == null)
            {
                _defailtNoiseSphereMaterial = Resources.Load<Material>("NoiseSphereMaterial");
            }

            return _defailtNoiseSphereMaterial;
        }
    }


    [SerializeField]
    private Character _character;

    public Color NoiseSphereColor = Color.white;
    public Color NoiseSphereSecondaryColor = new Color32(21, 86, 176, 255);
    public float NoiseSphereFadeinTime = 0.1f;
    public float NoiseSphereFadeoutTime = 0.2f;
    /// <summary>
    /// Private, so unlike the small size it cannot be tuned per component; SetNoiseSphere uses it
    /// as MaxSize for Big.
    /// </summary>
    private float _bigNoiseSphereSize = 93.75f;
    public float BigNoiseSphereTime = 0.7f;
    public float BigNoiseSphereInterval = 1f;
    public float SmallNoiseSphereSize = 25;
    public float SmallNoiseSphereTime = 0.4f;
    public float SmallNoiseSphereInterval = 1f;

    public Material CustomNoiseSphereMaterial;

    /// <summary>
    /// When set, every SetNoiseSphere call switches to Big and restarts the loop, even when the
    /// state is unchanged.
    /// </summary>
    public bool DebugBigNoise;

    /// <summary>
    /// Toggled by ShowNoise and HideNoise. While false, spheres still live out their time but are
    /// no longer updated.
    /// </summary>
    private bool _noiseSphereVisible = true;

    public Coroutine NoiseSphereLoopCoroutine;
    public Coroutine WaitForSecondClickCoroutine;

    /// <summary>
    /// Set through SetNoisyWorkState; it forces Big unless one of the None conditions applies.
    /// </summary>
    private bool _noisyWork;

    /// <summary>
    /// Inactive renderers ready for reuse: ReturnNoiseSphereRenderer pushes them and
    /// GetNoiseSphereRenderer pops them.
    /// </summary>
    private Stack<MeshRenderer> _sphereRenderersPool = new Stack<MeshRenderer>();
    private Transform _sphereRenderersPoolParent;

    public Material NoiseSphereMaterial
    {
        get
        {
            // A per-component custom material takes precedence over the shared default.
            if (CustomNoiseSphereMaterial != null)
            {
                return CustomNoiseSphereMaterial;
            }

            return DefaultNoiseSphereMaterial;
        }
    }

	void Start()
	{
        CastleCollider.OnCharacterEnterOrExitCastle += NoiseSetActive;
        CharacterAction.OnCharacterChangeMovingStateType += OnCharacterMovementChange;
        _character.OnCharacterStateChange += OnCharacterStateChange;
        Character.OnCharacterDies += NoiseSetOff;
    }

	void OnDestroy()
	{
		Character.OnCharacterDies -= NoiseSetOff;
		CastleCollider.OnCharacterEnterOrExitCastle -= NoiseSetActive;
		CharacterAction.OnCharacterChangeMovingStateType -= OnCharacterMovementChange;
		if (_sphereRenderersPoolParent != null)
		{
			// Destroying the shared parent also removes every pooled and active sphere this
			// component created.
			Destroy(_sphereRenderersPoolParent.gameObject);
		}
	}

	public NoiseSphereStates CurrentNoiseSphereState { get; private set; }

    public void ShowNoise() {
        _noiseSphereVisible = true;
    }

    public void HideNoise() {
        _noiseSphereVisible = false;
    }

    private void NoiseSetOff(Character character)
    {
        // Reacts only to this component's own character. It cancels a pending delayed update so
        // that update cannot restart the spheres, then stops the loop.
        if (character == _character)
        {
            if (WaitForSecondClickCoroutine != null)
            {
                StopCoroutine(WaitForSecondClickCoroutine);
            }

            SetNoiseSphere(NoiseSphereStates.None);
        }
    }

    private void OnCharacterStateChange(Character character)
    {
        if (_character == character)
        {
            // Entering walking defers the recompute by the second-click delay; any other work type
            // recomputes at once.
            if (character.Action.WorkType == WorkType.Walking)
            {
                TryWaitForSecondClick();
            }
            else
            {
                // character returned to the idle state
                UpdateNoiseState();
            }
        }
    }

    private void TryWaitForSecondClick()
    {
        // Restarting the coroutine means only the latest walking change is handled once the delay
        // ends.
        if (WaitForSecondClickCoroutine != null)
        {
            StopCoroutine(WaitForSecondClickCoroutine);
        }
        WaitForSecondClickCoroutine = StartCoroutine(WaitForSecondClick());
    }

    public void NoiseSetActive(Character character, bool state)
    {
        if (character == _character)
        {
            // Re-runs the movement handler with the target speed state. When state is true, the
            // noise state is also recomputed immediately.
            OnCharacterMovementChange(character.Action, character.Action.TargetMovementSpeed);
            if (state) {
                UpdateNoiseState();
            }
        }
    }

    public void OnCharacterMovementChange(CharacterAction characterAction, CharacterStateType characterStateType)
    {
        if (characterAction == _character.Action)
        {
            if (characterStateType == CharacterStateType.Walking)
            {
                TryWaitForSecondClick();
            }
            else
            {
                UpdateNoiseState();
            }
        }
    }

    public void SetNoisyWorkState(bool state) {
        _noisyWork = state;
        UpdateNoiseState();
    }

    private void UpdateNoiseState() {
        // None takes precedence: inside the castle, dead or an actor, or WorkType None or Hiding.
        // Big comes next, for sprinting, running, melee fighting that is not an assassination, or
        // noisy work. Small covers everything else. For example, a running character whose
        // WorkType is Hiding gets None.
        bool isSprinting = _character.Action.MecanimController.CurrentMovementStateType == CharacterStateType.Sprinting;
        bool isRunning = _character.Action.MecanimController.CurrentMovementStateType == CharacterStateType.Running;
        bool isFightingExceptAssasinate = _character.Action.FightingObject.Fighting && !_character.Action.FightingObject.Ranged && !_character.Action.FightingObject.NextAttackIsAssasinateValue;
        bool isHidingOrInTent = (_character.Action.WorkType == WorkType.None) || (_character.Action.WorkType == WorkType.Hiding);
        bool isWalking = _character.Action.WorkType == WorkType.Walking;
        bool isInsideCastle = _character.IsInsideCastle;
        bool isAliveAndNotActor = _character.IsAlive && !_character.IsActor;

        if (isInsideCastle || !isAliveAndNotActor || isHidingOrInTent) {
            SetNoiseSphere(NoiseSphereStates.None);
        } else if (isSprinting || isRunning || isFightingExceptAssasinate || _noisyWork) {
            SetNoiseSphere(NoiseSphereStates.Big);
        } else {
            SetNoiseSphere(NoiseSphereStates.Small);
        }
    }

    public void SetNoiseSphere(NoiseSphereStates state) {
        // An unchanged state returns early, so repeated calls don't restart the loop and reset its
        // timing.
        if (CurrentNoiseSphereState == state && !DebugBigNoise) {
            return;
        }

        if (DebugBigNoise)
        {
            state = NoiseSphereStates.Big;
        }

        // Settings are rebuilt from the inspector colors and fade lengths on each call; Big and
        // Small differ only in size, lifetime and interval.
        NoiseSphereSettings settings = new NoiseSphereSettings(NoiseSphereColor, NoiseSphereSecondaryColor, NoiseSphereFadeinTime, NoiseSphereFadeoutTime);
        if (state == NoiseSphereStates.Big) {
            settings.MaxSize = _bigNoiseSphereSize;
            settings.Time = BigNoiseSphereTime;
            StartNoiseSphereLoop(settings, BigNoiseSphereInterval);
        } else if (state == NoiseSphereStates.Small) {
            settings.MaxSize = SmallNoiseSphereSize;
            settings.Time = SmallNoiseSphereTime;
            StartNoiseSphereLoop(settings, SmallNoiseSphereInterval);
        } else if (state == NoiseSphereStates.None) {
            // Stopping the loop prevents new sequences, but spheres and sequences already started
            // run to completion.
            StopNoiseSphereLoop();
        }

        CurrentNoiseSphereState = state;
    }

    public void ReturnNoiseSphereRenderer(MeshRenderer noiseSphereRenderer) {
        noiseSphereRenderer.gameObject.SetActive(false);
        _sphereRenderersPool.Push(noiseSphereRenderer);
    }

    public MeshRenderer GetNoiseSphereRenderer(Vector3 pos) {
        if (_sphereRenderersPoolParent == null) {
            // The pool parent is created on the first request and lives until OnDestroy.
            _sphereRenderersPoolParent = new GameObject("NoiseSphereRenderersParent").transform;
        }

        MeshRenderer renderer;
        if (_sphereRenderersPool.Count == 0) {
            GameObject go = new GameObject("NoiseSphere");
            go.layer = Layers.TransparentFX;
            renderer = go.AddComponent<MeshRenderer>();
            renderer.sortingLayerName = "NoiseSphere";
            renderer.sharedMaterial = NoiseSphereMaterial;
            MeshFilter mf = go.AddComponent<MeshFilter>();
            mf.sharedMesh = DefaultNoiseSphereMesh;

            // Because SetParent is called with worldPositionStays false, these local values are
            // kept as local values under the pool parent.
            renderer.transform.localScale = Vector3.one;
            renderer.transform.localPosition = pos;
            renderer.transform.localRotation = Quaternion.identity;

            go.transform.SetParent(_sphereRenderersPoolParent, false);
        } else {
            // A reused renderer keeps its last transform and property block until SpawnNoiseSphere
            // overwrites them on its first visible frame.
            renderer = _sphereRenderersPool.Pop();
        }
        renderer.gameObject.SetActive(true);
        return renderer;
    }

    private void StartNoiseSphereLoop(NoiseSphereSettings settings, float interval) {
        StopNoiseSphereLoop();
        NoiseSphereLoopCoroutine = StartCoroutine(NoiseSphereLoop(settings, interval));
    }

    private void StopNoiseSphereLoop() {
        if (NoiseSphereLoopCoroutine != null) {
            StopCoroutine(NoiseSphereLoopCoroutine);
        }
    }

    // interval between giving birth to a noise sequence
    private IEnumerator NoiseSphereLoop(NoiseSphereSettings settings, float interval) {
        // Runs until stopped. Each pass starts a sequence without waiting for it, so sequences
        // overlap when they take longer than the interval.
        while (true) {
            StartCoroutine(NoiseSphereSequence(NoiseSphereIntervalSequence, settings));
            yield return new WaitForSeconds(interval);
        }
    }

    // gives birth to spehre one after another in given interval
    private IEnumerator NoiseSphereSequence(NoiseSphereSequenceSettings[] sequenceSettings, NoiseSphereSettings settings) {
        for (int i = 0; i < sequenceSettings.Length; i++) {
            // With the default table, the first sphere spawns at once at full alpha and the second
            // 0.05 s later at 0.2 alpha. settings is a struct copy, so changing AlphaMultiplier
            // here does not affect the loop's value.
            yield return new WaitForSeconds(sequenceSettings[i].Interval);
            settings.AlphaMultiplier = sequenceSettings[i].AlphaMultiplier;
            StartCoroutine(SpawnNoiseSphere(transform, settings));
        }
    }

    /// <summary>
    /// Following a transform re-reads its position every frame, while the position overload keeps
    /// the sphere at a fixed point.
    /// </summary>
    private IEnumerator SpawnNoiseSphere(Transform targetTransform, NoiseSphereSettings settings) {
        return SpawnNoiseSphere(Vector3.zero, targetTransform, settings);
    }

    private IEnumerator SpawnNoiseSphere(Vector3 pos, NoiseSphereSettings settings) {
        return SpawnNoiseSphere(pos, null, settings);
    }
    private IEnumerator SpawnNoiseSphere(Vector3 pos, Transform targetTransform, NoiseSphereSettings settings) {
        MeshRenderer noiseSphereRenderer = GetNoiseSphereRenderer(pos);
        Transform noiseSphereTransform = noiseSphereRenderer.transform;
        float currentTime = 0;

        Vector3 scale = new Vector3();

        // A property block keeps the per-sphere colors and alpha off the shared material. The
        // material's own alpha values are read once per sphere and serve as the full-alpha
        // targets.
        var propertyBlock = new MaterialPropertyBlock();

        var defaultAlpha = NoiseSphereMaterial.GetFloat("_Alpha");
        var defaultAlphaDepth = NoiseSphereMaterial.GetFloat("_AlphaDepth");

        propertyBlock.SetColor("_Color", settings.Color);
        propertyBlock.SetColor("_SecondaryColor", settings.SecondaryColor);

        while (currentTime < settings.Time) {
            if(_noiseSphereVisible) {
                float alpha = defaultAlpha;
                float alphaDepth = defaultAlphaDepth;
                // Alpha ramps up over FadeInLength and down over the last FadeOutLength, and stays
                // full in between. With Time 0.7 and fades of 0.1 and 0.2, a sphere at 0.05 s has
                // t = 0.5 and half alpha, and is full from 0.1 s to 0.5 s. At 0.6 s, t = (0.7 −
                // 0.6) / 0.2 = 0.5, giving half alpha again. A zero fade length never enters its
                // branch, so there is no division by zero.
                if (currentTime < settings.FadeInLength) {
                    var t = currentTime / settings.FadeInLength;
                    alpha = Mathf.Lerp(0f, defaultAlpha, t);
                    alphaDepth = Mathf.Lerp(0f, defaultAlphaDepth, t);
                } else if (currentTime > settings.Time - settings.FadeOutLength) {
                    var t = (settings.Time - currentTime) / settings.FadeOutLength;
                    alpha = Mathf.Lerp(0f, defaultAlpha, t);
                    alphaDepth = Mathf.Lerp(0f, defaultAlphaDepth, t);
                }

                propertyBlock.SetFloat("_Alpha", alpha*settings.AlphaMultiplier);
                propertyBlock.SetFloat("_AlphaDepth", alphaDepth*settings.AlphaMultiplier);


                // Size grows linearly from 0 to MaxSize; for Big, with 93.75 and Time 0.7, it is
                // 46.875 at 0.35 s.
                var sizeValue = settings.MaxSize * currentTime / settings.Time;
                scale.x = sizeValue;
                scale.y = sizeValue;
                scale.z = sizeValue;

                // Rotation faces along the line from the camera to this component's object, using
                // the camera's up, whatever targetTransform is.
                Vector3	targetPos = transform.position - StaticTagFinder.CameraMain.transform.position;
                Quaternion targetRot = Quaternion.LookRotation(targetPos, StaticTagFinder.CameraMain.transform.up);

                if (targetTransform != null) {
                    noiseSphereTransform.localPosition = targetTransform.position;
                }
                else {
                    noiseSphereTransform.localPosition = pos;
                }
                noiseSphereTransform.localRotation = targetRot;
                noiseSphereTransform.localScale = scale;

                noiseSphereRenderer.SetPropertyBlock(propertyBlock);
            }

            // Time advances even while the spheres are hidden, so hiding does not extend a
            // sphere's life. Waiting for the end of the frame makes one step per frame.
            currentTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // The renderer is deactivated and pooled once its lifetime ends.
        ReturnNoiseSphereRenderer(noiseSphereRenderer);
    }

    private IEnumerator WaitForSecondClick() {
        yield return WaitConstants.SecondClickDelay;
        // Clearing the reference tells TryWaitForSecondClick and NoiseSetOff that nothing is
        // pending. A sprinting character skips the recompute.
        WaitForSecondClickCoroutine = null;
        if (_character.Action.MecanimController.CurrentMovementStateType != CharacterStateType.Sprinting) {
            UpdateNoiseState();
        }
    }

    /// <summary>
    /// Static table shared by every loop of every character, so changing it changes all of their
    /// sequences.
    /// </summary>
    public static NoiseSphereSequenceSettings[] NoiseSphereIntervalSequence = new NoiseSphereSequenceSettings[] {
        new NoiseSphereSequenceSettings(0, 1f),
        new NoiseSphereSequenceSettings(0.05f, 0.2f)
    };
}
