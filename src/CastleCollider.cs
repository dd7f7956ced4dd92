/*
 * Tracks which characters are inside or outside a castle's box collider. On start it waits, if
 * needed, for the characters manager to finish initializing. It then sorts each non-dead character
 * that is not an actor by whether its position lies within the box bounds. After that, trigger
 * enters and exits move characters between the two lists, notify the character and raise a static
 * event. Deaths reported by Castle drop the character from both lists. The class also supplies
 * random points within either of its two colliders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CastleCollider : MonoBehaviour
{
    /// <summary>
    /// Subscribers receive the character with true on entering and false on leaving.
    /// </summary>
    public static event Action<Character, bool> OnCharacterEnterOrExitCastle;

    public BoxCollider BoxCollider;
    public BoxCollider BoxColliderForTrebucheHit;

    public List<Character> CharactersInside = new List<Character>();
    public List<Character> CharactersOutside = new List<Character>();

    /// <summary>
    /// Until the initial sort runs, enter triggers are ignored; OnTriggerExit has no such check but
    /// acts only on characters already in CharactersInside.
    /// </summary>
    private bool _initialized = false;

    private void Start()
    {
        Castle.OnCharactedDied += CharacterDead;
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            this.AssignToCastle();
        }
        else
        {
            // The parameterless AssignToCastle unsubscribes itself after running, so the sort
            // happens once.
            StaticTagFinder.CharactersManager.OnCharactersInitialized += this.AssignToCastle;
        }
    }

    private void OnDestroy()
    {
        Castle.OnCharactedDied -= CharacterDead;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!this._initialized)
            return;

        if (other.CompareTag("Character") && other.TryGetComponent<Character>(out Character character))
        {
            // The Contains check keeps a character from being listed twice, but the event below
            // still fires on every enter.
            if (!CharactersInside.Contains(character))
            {
                CharactersInside.Add(character);
                character.CharacterGoesInOutCastle(true);
            }
            CharactersOutside.Remove(character);
            OnCharacterEnterOrExitCastle?.Invoke(character, true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Character") && other.TryGetComponent<Character>(out Character character))
        {
            // List.Remove returns false for characters not tracked as inside, so their exits
            // change nothing and raise no event.
            if (this.CharactersInside.Remove(character))
            {
                OnCharacterEnterOrExitCastle?.Invoke(character, false);
                CharactersOutside.Add(character);
                character.CharacterGoesInOutCastle(false);

                StaticTagFinder.NewDaySpeechesGenerator.GoesOutside = true;
            }
        }
    }

    public void AssignToCastle(Character character)
    {
        // Removing every occurrence from both lists first leaves the character in exactly one list
        // afterwards.
        this.CharactersInside.RemoveAll(x => x == character);
        this.CharactersOutside.RemoveAll(x => x == character);
        if (this.BoxCollider.bounds.Contains(character.transform.position))
        {
            this.CharactersInside.Add(character);
            character.CharacterGoesInOutCastle(true);
        }
        else
        {
            this.CharactersOutside.Add(character);
            character.CharacterGoesInOutCastle(false);
        }
    }

    private void CharacterDead(Character character)
    {
        this.CharactersInside.RemoveAll(x => x == character);
        this.CharactersOutside.RemoveAll(x => x == character);
    }

    private void AssignToCastle()
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.AllNotDead);
        for (int i = 0; i < characters.Count; i++)
        {
            Character character = characters[i];
            // Actors are left out of both lists.
            if (character.IsActor)
                continue;
            if (this.BoxCollider.bounds.Contains(character.transform.position))
            {
                this.CharactersInside.Add(character);
                character.CharacterGoesInOutCastle(true);
            }
            else
            {
                this.CharactersOutside.Add(character);
                character.CharacterGoesInOutCastle(false);
            }
        }
        this._initialized = true;
        StaticTagFinder.CharactersManager.OnCharactersInitialized -= this.AssignToCastle;
    }

    public Vector3 GetRandomPointInsideCastle()
    {
        Vector3 min = BoxCollider.bounds.min;
        Vector3 max = BoxCollider.bounds.max;
        // Each axis is drawn independently and uniformly within the collider's world-space
        // axis-aligned bounds.
        return new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));
    }

    /// <summary>
    /// Uses the same sampling as GetRandomPointInsideCastle, but over the trebuchet-hit collider's
    /// bounds.
    /// </summary>
    public Vector3 GetRandomPointInsideCollider()
    {
        Vector3 min = BoxColliderForTrebucheHit.bounds.min;
        Vector3 max = BoxColliderForTrebucheHit.bounds.max;
        return new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));
    }
}
