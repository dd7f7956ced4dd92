/*
 * Tests, on each load-balancer tick, whether a building's box overlaps other building colliders or
 * sits outside the castle, and colours the template's highlighter and the shared building material
 * red for a collision or green otherwise. Colours change only when the collision state flips.
 * SetCollisionOnStartAndAddToLoadBalancer starts in the red state and registers for ticks; a flag
 * stops registration and unregistration from happening twice, and disabling the component
 * unregisters it outside the editor.
 */
using PrineRel;
using HighlightingSystem;
using RotaryHeart.Lib.PhysicsExtension;
using UnityEngine;
using Physics = RotaryHeart.Lib.PhysicsExtension.Physics;

public class BuildingCollider : MonoBehaviour, ILoadBalancerTick
{
    public BoxCollider BoxCollider;
    public TemplateObject TemplateObject;

    public bool IsCollision { get; private set; }

    public Highlighter Highlighter
    {
        get
        {
            // Null when no TemplateObject is assigned; SetHighlighterColors then changes nothing,
            // the material included.
            return TemplateObject != null ? TemplateObject.Highlighter : null;
        }
    }

    private Collider[] _colliders = null;
    private int _loadBalancerId = 0;
    private bool _addedToLoadBalancer = false;

    private void OnDisable()
    {
        if (SiegeEditorMainController.IsEditor) return;
        RemoveLoadBalancerTick();
    }

    public void SetHighlighterColors(bool isRed)
    {
        if (this.Highlighter != null)
        {
            StaticTagFinder.BuildingController.BuildingMaterialInstance.SetColor("_Color", isRed ? Color.red : Color.green);

            Highlighter.FrontColor = isRed ? Color.red : Color.green;
            Highlighter.BackColor = isRed ? Color.red : Color.green;
            Highlighter.UpdateColors();
        }
    }

    public void UpdateTick()
    {
        // BoxCollider.center is transformed into world space, so the test box is centred where
        // the collider actually is.
        Vector3 point = this.transform.TransformPoint(this.BoxCollider.center);

        Physics.PreviewCondition condition = Physics.PreviewCondition.Editor;
        // OverlapBox takes half extents, so a size of (4, 2, 6) tests (2, 1, 3) around the point,
        // rotated with the parent rather than with this transform.
        _colliders = Physics.OverlapBox(point, this.BoxCollider.size/2, this.transform.parent.rotation,
            MaskConstans.BuildingColliders, condition, 0, Color.red, Color.green);
        bool positionInsideCastle = Tools.IsPositionInsideCastle(point);
        // Any overlapping collider, or a centre outside the castle, counts as a collision.
        bool isCollision = _colliders.Length > 0 || !positionInsideCastle;
        // Recolouring only on a state change means repeated ticks in the same state leave the
        // colours alone.
        if (isCollision != IsCollision)
        {
            IsCollision = isCollision;
            if (IsCollision)
            {
                CollisionStart();
            }
            else
            {
                CollisionEnd();
            }
        }
        Debug.LogFormat("[Building collider] Pos inside castle: {0}. Colliders colliding: {1} Is Collision: {2}. First collider: {3}", 
            positionInsideCastle, _colliders.Length, IsCollision, _colliders.Length > 0 ? _colliders[0].gameObject.name: string.Empty);
    }

    public void CollisionStart()
    {
        SetHighlighterColors(true);
    }

    public void CollisionEnd()
    {
        SetHighlighterColors(false);
    }

    public void SetCollisionOnStartAndAddToLoadBalancer()
    {
        // IsCollision is set before registering, so the first tick recolours only if the spot
        // turns out to be free.
        IsCollision = true;
        CollisionStart();
        AddLoadBalancerTick();
    }

    public void RemoveLoadBalancerTick()
    {
        // The flag makes repeated calls do nothing until AddLoadBalancerTick registers again.
        if (_addedToLoadBalancer)
        {
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
            _addedToLoadBalancer = false;
        }
    }

    public void AddLoadBalancerTick()
    {
        if (!_addedToLoadBalancer)
        {
            _loadBalancerId =
                StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
            _addedToLoadBalancer = true;
        }
    }

    public int GetId()
    {
        // Zero until the first registration.
        return _loadBalancerId;
    }
}
