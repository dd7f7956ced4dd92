/*
 * Follows a flying arrow by raycasting, on each load-balancer tick, along the segment between its
 * previous and current position, and decides what a hit does. When the ray hits and
 * TryAttachToObject accepts the hit, the arrow leaves the tick loop and plays a sound; otherwise
 * the segment start moves forward. Arrows set to target a building react only to Building-tagged
 * objects with a RepairObject: they mark the object destroyed and start a fire unless a trebuchet
 * is there. Other arrows are destroyed on buildings, hurt characters at most once per flag, and
 * stick into anything else. A flying clip is chosen once, when the camera first comes near.
 */
using UnityEngine;

public class BastionArrowProjectile : MonoBehaviour, ILoadBalancerTick
{
    public Rigidbody Rigidbody;
    public GameObject ObjectBody;
    private Vector3 _lastPos;

    private RaycastHit _rayHit;

    private float _arrowDamage = 20f;

    public AudioSource AudioSource;
    private bool _audioSourceAlreadyPlayed;
    
    private bool _removedFromUpdateLoadBalancer;
    
    /// <summary>
    /// Local offset applied to the visible body when the arrow sticks, pushing it 3 units back
    /// along local z.
    /// </summary>
    private Vector3 _attachedOffset = new Vector3(0, 0, -3f);
    
    private int _loadBalancerId;

    
    private Building _targetBuilding;
    private bool _isTargettingBuilding;

    protected void Start()
    {
        _lastPos = transform.position;
        AddLoadBalancerTick();
    }

    protected void OnDestroy()
    {
        RemoveLoadBalancerTick();
    }

    public void UpdateTick()
    {
        // Building-targeting arrows raycast against a separate layer mask.
        var mask = _isTargettingBuilding ? MaskConstans.BastionBuildingArrowTargets : MaskConstans.ArrowsAllTargets;

        // The ray length equals the distance moved since the last tick, so no part of the path is
        // skipped. Because of &&, TryAttachToObject runs only when something was hit.
        if (Physics.Raycast(_lastPos, transform.position - _lastPos, out _rayHit, 
             (transform.position - _lastPos).magnitude, mask) 
            && TryAttachToObject())
        {
            // Leaving the tick loop first ensures that no further raycasts run after an accepted
            // hit.
            RemoveLoadBalancerTick();

            // A clash clip is picked only within three quarters of the source's max distance.
            // Farther away, Play reuses whatever clip is already assigned.
            if (Vector3.Distance(
                    StaticTagFinder.CameraSystem.gameObject.transform.position,
                    transform.position) <= AudioSource.maxDistance * 0.75f)
            {
                AudioSource.clip =
                    StaticTagFinder.GlobalSoundList.FlyingArrowProjectileClashingSounds[
                        Random.Range(0, StaticTagFinder.GlobalSoundList.FlyingArrowProjectileClashingSounds.Length)];
            }

            AudioSource.pitch = Random.Range(0.85f, 1.15f);
            
            AudioSource.Play();
        }
        else
        {
            _lastPos = transform.position;
        }
        
        // The flying sound starts on the first tick the camera is within three quarters of the max
        // distance. The flag stops it from restarting on later ticks.
        if(!_audioSourceAlreadyPlayed && 
            Vector3.Distance(
                StaticTagFinder.CameraSystem.gameObject.transform.position, transform.position) <=
            AudioSource.maxDistance * 0.75f)
        {
            AudioSource.clip =
                StaticTagFinder.GlobalSoundList.FlyingArrowProjectileFlyingSounds[
                    Random.Range(0, StaticTagFinder.GlobalSoundList.FlyingArrowProjectileFlyingSounds.Length)];
            AudioSource.pitch = Random.Range(0.65f, 1.05f);
            AudioSource.Play();
            _audioSourceAlreadyPlayed = true;
        }
    }

    /// <summary>
    /// Returns true when the hit ends the flight, which makes UpdateTick stop ticking; false keeps
    /// the arrow flying. With building targeting, false is returned for non-building hits and for
    /// buildings without a RepairObject.
    /// </summary>
    private bool TryAttachToObject()
    {
        if (_isTargettingBuilding)
        {
            if (_rayHit.transform.CompareTag("Building"))
            {
                RepairObject repair = null;
                _rayHit.transform.TryGetComponentInObjectAndParentRecursive(out repair, 2);
                if (repair != null)
                {
                    // If the building's interactive objects include a TrebuchetObject, the arrow
                    // is simply destroyed and no damage or fire is applied.
                    var withTrebuchet = repair.Building != null && repair.Building.InteractiveObjects.Exists(
                        x => x is TrebuchetObject);

                    if (!withTrebuchet)
                    {
                        AttachToObject();
                        Debug.Log("Building arrow hit: " + repair.gameObject.name);
                        // SetBuildingDestroyed runs only once per building, but a fire is
                        // attempted on every accepted hit.
                        if (!repair.IsDestroyed)
                        {
                            repair.SetBuildingDestroyed();
                        }

                        repair.TryStartFire();
                        
                        StaticTagFinder.TrebuchetAttack.UnregisterBastionArrow(this);
                        
                        return true;
                    }
                    else
                    {
                        Destroy(gameObject);
                        StaticTagFinder.TrebuchetAttack.UnregisterBastionArrow(this);
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (_rayHit.transform.CompareTag("Building"))
            {
                Destroy(gameObject);
                StaticTagFinder.TrebuchetAttack.UnregisterBastionArrow(this);
                return true;
            }
            else if (_rayHit.transform.CompareTag("Character"))
            {
                if (_rayHit.transform.TryGetComponent(out Character ch))
                {
                    // HittedByArrowToday limits damage, the work interruption and the speech line
                    // to one arrow per character while the flag stays set. The arrow is destroyed
                    // either way.
                    if (!ch.HittedByArrowToday)
                    {
                        ch.Statistics.ApplyArrowDamage(_arrowDamage);
                        ch.Action.BreakWork();

                        StaticTagFinder.SpeechManager.SpeakIfCan(
                            new SpeechInfo(
                                Situation.BattleQuestCharacterHitByArrow, SpeechType.Information),
                            ch);

                        ch.HittedByArrowToday = true;
                    }
                    
                    Destroy(gameObject);
                    StaticTagFinder.TrebuchetAttack.UnregisterBastionArrow(this);
                }
            }
            else
            {
                AttachToObject();
            }

            // In the non-building branch every hit is final, including a Character-tagged hit
            // whose object has no Character component.
            return true;
        }
    }

    /// <summary>
    /// Snaps to the hit point, shifts the body back, makes the rigidbody kinematic so physics no
    /// longer moves it, and parents the arrow under a new empty object placed as a child of the hit
    /// transform. The arrow then follows whatever it hit.
    /// </summary>
    private void AttachToObject()
    {
        transform.position = _rayHit.point;

        ObjectBody.transform.localPosition = _attachedOffset;
        
        Rigidbody.isKinematic = true;
        
        var newParent = new GameObject();
        newParent.transform.parent = _rayHit.transform;
        transform.parent = newParent.transform;
    }

    /// <summary>
    /// Must be called before flight for the building rules to apply to the next hit.
    /// </summary>
    public void SetToTargetBuilding(Building building)
    {
        _isTargettingBuilding = true;
        _targetBuilding = building;
    }
    
    public void RemoveLoadBalancerTick()
    {
        // The flag makes repeated calls, such as one after impact and another in OnDestroy,
        // unregister only once.
        if (!_removedFromUpdateLoadBalancer)
        {
            
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
            _removedFromUpdateLoadBalancer = true;
        }
    }
    
    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }
}
