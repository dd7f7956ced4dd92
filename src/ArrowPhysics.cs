/*
 * Checks a projectile's flight path each frame by raycasting along the stretch from where the
 * previous check ended to this frame's predicted tip. StartArrow resets speed, fall speed and the
 * ray origin, enters the Fly stage and runs a first tick; Update then calls UpdateTick every
 * frame. Hits farther than DistanceFromTailToTip are remembered and resolved on a later frame that
 * finds no hits, by snapping to the remembered point. Closer hits go straight to HandleCollision.
 * The Stage setter switches off the trail and particles on Hit or Freeze, and DisposeMe resets
 * everything and deactivates the object for reuse.
 */
using UnityEngine;

public class ArrowPhysics : MonoBehaviour
{
    /// <summary>
    /// Together these make an Arrow-origin projectile start at 1.5 times its speed and ease down to
    /// normal speed over the first 1.5 seconds of InternalTimer.
    /// </summary>
    private static readonly float StartArrowSpeedMod = 1.5f;
    private static readonly float EndArrowSpeedMod = 1.0f;
    private static readonly float StartArrowSpeedModTimeDuration = 1.5f;

    public enum ArrowStage
    {
        Idle = 0, //do nothing
        Fly = 1, //flying
        Hit = 2, //hitting the object
        Correction = 3, //adjusting
        Freeze = 4 //stop it
    }
    
    /// <summary>
    /// Owner of a projectile
    /// </summary>
    public GameObject ownerGameObject;
    public GameObject additionalOwnerObject;
    
    public LayerMask Mask;

    public bool checkHit;
    
    public Transform _transform;
    public Transform MyTransform
    {
        get { return _transform; }
        private set { _transform = value; }
    }

    public Collider _collider;

    public TrailRenderer Trail;

    private ArrowStage _stage;

    public ProjectileOrigin ProjectileTypeField;

    public ParticleSystem particlesToTriggerOff;

    public Renderer Renderer;

    private const float ArrowTime = 10f;
    public float ArrowSpeed;
    [SerializeField]
    public  float ArrowsSpeed = 260f;
    public float FallingSpeedBase = 7f;
    public float FallingSpeed;

    public float InternalTimer;
    public ArrowType ArrowType;

    [SerializeField] 
    public System.Collections.Generic.List<ArrowPhysics> Arrows;

    [SerializeField] 
    public GameObject CurrentArrow;

    
    private Vector3 _startTransform;

    private bool collidedInPreviousFrame = false;

    private RaycastHit[] _hits = new RaycastHit[32];
    private RaycastHit _previousRaycastHit;
    private Collider _previousCollider;
    public  float RaycastDistance = 50f;
    public float DistanceFromTailToTip = 5f;

    public float ArrowPenetrationDepth = 1f;

    private Vector3 _lastRaycastEnd;
    private bool _ownerGameObjectIsPlayer;

    public float SpeedModifier = 1f;


    /// <summary>
    /// Cleared in DisposeMe so that a reused arrow starts with an empty list.
    /// </summary>
    private System.Collections.Generic.List<GameObject> alreadyHitTargets = new System.Collections.Generic.List<GameObject>();

    #region MonoMethods

    private void Awake()
    {
        MyTransform = transform;
    }

    #endregion

    #region ArrowMethods

    public float GetArrowSpeed()
    {
        // Lerp clamps its factor, so after 1.5 s the multiplier stays at 1. Example: ArrowSpeed
        // 260 at InternalTimer 0.75 gives Lerp(1.5, 1, 0.5) = 1.25, which returns 325. Other
        // origins use ArrowSpeed unchanged.
        if (ProjectileTypeField == ProjectileOrigin.Arrow)
        {
            //+ speed force of the shot.
            return Mathf.Lerp(StartArrowSpeedMod, EndArrowSpeedMod, InternalTimer / StartArrowSpeedModTimeDuration)
                * ArrowSpeed;
        }

        return ArrowSpeed;
    }
    
    public void StartArrow(GameObject ownerObject)
    {
        checkHit = true;
        ArrowSpeed = ArrowsSpeed;
        // A larger modifier slows the fall. With SpeedModifier 2, the base 7 becomes 3.5; a
        // modifier of 0 yields float infinity.
        FallingSpeed = FallingSpeedBase / SpeedModifier;
        ownerGameObject = ownerObject;
        // The ray origin starts at the launch position, so the first check covers the stretch from
        // there.
        _lastRaycastEnd = MyTransform.position;
        _startTransform = MyTransform.position;

        if (_collider == null)
        {
            _collider = GetComponent<Collider>();
        }
        Stage = ArrowStage.Fly;

        if (Trail != null && !Trail.enabled)
            Trail.enabled = true;

        // Runs a first check at once, which also advances InternalTimer by this frame's delta.
        UpdateTick();
    }

    public void UpdateTick()
    {
        InternalTimer += Time.deltaTime;

        // Path checks stop once checkHit is cleared or the stage is Hit or Freeze, but
        // InternalTimer keeps running.
        if (checkHit && Stage != ArrowStage.Freeze  && Stage != ArrowStage.Hit)
        {
            var fwdDir = MyTransform.TransformDirection(Vector3.forward);
            var speedDelta = fwdDir * GetArrowSpeed() * Time.deltaTime;
            var endPoint = new Vector3(MyTransform.position.x, MyTransform.position.y, MyTransform.position.z);
            // The predicted tip is computed here, but the transform itself is not moved.
            endPoint += speedDelta;
            
            // Measuring from the previous end point rather than the current position lets
            // consecutive rays cover the path without gaps. RaycastDistance is overwritten on
            // every tick.
            var checkDistance = Vector3.Distance(_lastRaycastEnd, endPoint);
            
            RaycastDistance = checkDistance;
            
            var raycast = new Ray(_lastRaycastEnd, fwdDir);
            
            // Results go into the reused 32-slot buffer, and any hits beyond 32 are dropped.
            var hitNumber = Physics.RaycastNonAlloc(raycast, _hits, RaycastDistance, Mask);
            
            if (hitNumber > 0)
            {
                // Sorting by distance makes the loop handle the nearest hits first.
                QuickSort.QuickSortArray(ref _hits, 0, hitNumber - 1);
                for (int i = 0; i < hitNumber; i++)
                {
                    
                    // A hit farther away than DistanceFromTailToTip is only stored. Because hits
                    // are sorted, each stored hit overwrites a nearer one, so the farthest such
                    // hit is the one kept.
                    if(_hits[i].distance > DistanceFromTailToTip)
                    {
                        collidedInPreviousFrame = true;

                        _previousRaycastHit = _hits[i];
                        _previousCollider = _hits[i].collider;
                    }
                    else
                    {
                        HandleCollision(_hits[i].collider, _hits[i]);
                    }
                }
            }
            else if (collidedInPreviousFrame)
            {
                // On a frame with no hits, a stored hit is resolved by first placing the arrow on
                // its point.
                MyTransform.position = _previousRaycastHit.point;
                collidedInPreviousFrame = false;
                
                HandleCollision(_previousCollider, _previousRaycastHit);
            }

            // The origin advances even after hits, so the next ray starts where this one ended.
            _lastRaycastEnd = endPoint;
        }
    }

    

    /// <summary>
    /// Returns the arrow to an inactive, reusable state: flight data, the hit list and stored hits
    /// are cleared, and the stage goes back to Idle. StartArrow must run again before the next
    /// flight.
    /// </summary>
    public void DisposeMe()
    {
        checkHit = false;
        
        ArrowSpeed = 0;
        ownerGameObject = null;
        _ownerGameObjectIsPlayer = false;
        _lastRaycastEnd = Vector3.zero;
        _startTransform = Vector3.zero;
        _collider = null;
        Stage = ArrowStage.Idle;
        
        InternalTimer = 0;;

        RaycastDistance = 0;

        collidedInPreviousFrame = false;

        alreadyHitTargets.Clear();
        
        gameObject.SetActive(false);

        _previousCollider = null;
        _previousRaycastHit = new RaycastHit();

        additionalOwnerObject = null;
    }

    #endregion
    
    #region EventMethods

    public ArrowStage Stage
    {
        get { return _stage; }
        set
        {
            _stage = value;
            // Particles are stopped only inside the Trail check, so they are left running when no
            // trail is assigned.
            if (value == ArrowStage.Freeze || value == ArrowStage.Hit)
            {
                if (Trail != null)
                {
                    Trail.enabled = false;
                    
                    if (particlesToTriggerOff != null)
                    {
                        particlesToTriggerOff.Stop();
                        var em = particlesToTriggerOff.emission;
                        em.enabled = false;
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Only the first trigger entry counts. Clearing checkHit ignores later entries and also
        // stops UpdateTick's path checks until StartArrow runs again.
        if (checkHit)
        {    
            Stage = ArrowStage.Hit;
            checkHit = false;
        
            var combatParticipant = collider.gameObject.GetComponent<CombatParticipant>();
            
            if (combatParticipant != null)
            {
                Debug.Log("Deal damage");
            }
        }
    }
    
    private void HandleCollision(Collider collider, RaycastHit rh)
    {
    }

    #endregion
    
    void Update()
    {
        switch (Stage)
        {
            case ArrowStage.Idle:
                break;
            case ArrowStage.Fly:
                break;
            // Hit lasts a single frame; the next Update moves the stage to Correction. UpdateTick
            // would check the path again in Correction only if checkHit were still set.
            case ArrowStage.Hit:
                Stage = ArrowStage.Correction;
                break;
            case ArrowStage.Correction:
                break;
            case ArrowStage.Freeze:
                break;
        }

        UpdateTick();
    }
}
