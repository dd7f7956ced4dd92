/*
 * Keeps one off-screen marker per playable character. On every load-balancer tick, each marker
 * places itself and then overlapping markers are pushed apart. Setup waits for the characters
 * manager: markers are created at once if it is initialized, otherwise a one-shot handler creates
 * them later. After that, characters that become playable get a marker through an event, and
 * repeats are ignored. Overlap tests use screen-space rects from the markers' collider transforms
 * and the canvas scale factor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiOffscreenCharacterMiniaturesController : MonoBehaviour, ILoadBalancerTick
{
    public UiOffscreenCharacterMiniuature UiOffscreenCharacterMiniuaturePrefab;
    List<UiOffscreenCharacterMiniuature> _uiMiniatures = new List<UiOffscreenCharacterMiniuature>();
    Camera _camera;
    Canvas _canvas;
    List<UiOffscreenCharacterMiniuature> activeMiniatures;
    float _overlapTolerance = 1;
    int _loadBalancerId;

    public void UpdateTick()
    {
        for (int i = 0; i < _uiMiniatures.Count; i++)
        {
            _uiMiniatures[i].UpdatePosition();
        }

        UnstuckMiniatures();
    }

    void UnstuckMiniatures()
    {
        // Works on a fresh copy holding only active markers, so hidden ones neither move nor block
        // others.
        activeMiniatures = new List<UiOffscreenCharacterMiniuature>(_uiMiniatures);
        activeMiniatures.RemoveAll(x => !x.gameObject.activeSelf);

        for (int i = 0; i < activeMiniatures.Count; i++)
        {
            UiOffscreenCharacterMiniuature uiMiniature = activeMiniatures[i];
            // Each push moves the miniature one collider width along its edge and the check is
            // repeated. The loop ends once it overlaps no other active miniature, or when a push
            // leaves it where it was.
            while (MiniatureOverlapsAnything(uiMiniature, activeMiniatures))
            {
                // A push is one collider width in screen pixels, e.g. a 40-unit collider at scale
                // 1.5 moves 60 px.
                float distanceToMove = uiMiniature.OverlapCollider.rect.size.x * _canvas.scaleFactor;
                Vector3 positionBeforePush = uiMiniature.OverlapCollider.position;
                uiMiniature.Unstuck(distanceToMove);
                // Unstuck moves nothing when the marker has no edge, so an unchanged position ends
                // the loop instead of repeating it forever.
                if (uiMiniature.OverlapCollider.position == positionBeforePush)
                {
                    break;
                }
            }
        }
    }

    private bool MiniatureOverlapsAnything(UiOffscreenCharacterMiniuature uiMiniature, List<UiOffscreenCharacterMiniuature> activeMiniatures)
    {
        for (int i = 0; i < activeMiniatures.Count; i++)
        {
            UiOffscreenCharacterMiniuature miniatureToCheck = activeMiniatures[i];
            // Markers are told apart by character Id, so a marker is never tested against itself.
            if (miniatureToCheck.Character.Id != uiMiniature.Character.Id)
            {
                if (RectOverlaps(uiMiniature.OverlapCollider, miniatureToCheck.OverlapCollider))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool RectOverlaps(RectTransform rectTrans1, RectTransform rectTrans2)
    {
        // Sizes are shrunk by the tolerance before scaling: width 40, tolerance 1, scale 2 gives
        // 78 px, so after an 80 px push two markers sit 2 px apart and do not count as
        // overlapping.
        Rect rect1 = new Rect(rectTrans1.position.x, rectTrans1.position.y,
            (rectTrans1.rect.width - _overlapTolerance) * _canvas.scaleFactor, (rectTrans1.rect.height - _overlapTolerance) * _canvas.scaleFactor);
        Rect rect2 = new Rect(rectTrans2.position.x, rectTrans2.position.y,
            (rectTrans2.rect.width - _overlapTolerance) * _canvas.scaleFactor, (rectTrans2.rect.height - _overlapTolerance) * _canvas.scaleFactor);

        return rect1.Overlaps(rect2);
    }

    // Start is called before the first frame update
    void Start()
    {
        _camera = StaticTagFinder.CameraMain;
        _canvas = UiManager.Instance.Canvas;

        // If characters are not ready, Init waits for the initialized event; the handler removes
        // itself first, so it runs once.
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            Init();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += InitOnCharactersInitialized;
        }
        AddLoadBalancerTick();
    }

    void OnDestroy()
    {
        RemoveLoadBalancerTick();
        if (StaticTagFinder.CharactersRefManager != null)
        {
            StaticTagFinder.CharactersRefManager.OnCharacterSetAsPlayable -= TryInitMiniatureForCharacter;
        }
    }

    void InitOnCharactersInitialized()
    {
        StaticTagFinder.CharactersManager.OnCharactersInitialized -= InitOnCharactersInitialized;

        Init();
    }

    void Init()
    {
        // Subscribing before reading the current list means a character made playable later still
        // gets a marker.
        StaticTagFinder.CharactersRefManager.OnCharacterSetAsPlayable += TryInitMiniatureForCharacter;

        List<Character> playableChars = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < playableChars.Count; i++)
        {
            Character player = playableChars[i];
            TryInitMiniatureForCharacter(player);
        }
    }

    void TryInitMiniatureForCharacter(Character character)
    {
        if (character != null)
        {
            // Matching by reference keeps one marker per character when Init and the playable
            // event both report it.
            if (_uiMiniatures.Find(x => x.Character == character) == null)
            {
                UiOffscreenCharacterMiniuature miniature = Instantiate(UiOffscreenCharacterMiniuaturePrefab, UiManager.Instance.CharacterMiniaturesHolder);
                miniature.Init(character);
                _uiMiniatures.Add(miniature);
            }
        }
    }

    #region LoadBalancer
    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public int GetId() => _loadBalancerId;
    #endregion
}
