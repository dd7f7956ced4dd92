/*
 * Repeats a horizontal flash while the component is enabled. Each cycle instantiates the prefab
 * under FlashHolder as its last sibling, destroys it after one second, waits the rest of
 * TimeBetweenFlashes, then starts a new cycle unless IsOneTimeFlashing is set. The queue holds the
 * live flash so OnDisable can destroy it mid-cycle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UiHorizontalFlasher : MonoBehaviour
{
    public Animator UiButtonHorizontalFlashPrefab;
    public Transform FlashHolder;
    public float TimeBetweenFlashes = 5.0f;
    public bool IsOneTimeFlashing = false;

    private Animator _uiFlash;
    private Coroutine _flashCoroutine;

    private Queue<GameObject> _spawnedGameObject = new Queue<GameObject>();

    private void OnEnable()
    {
        // Stopping any previous loop first keeps two loops from running after re-enabling.
        TryToStopCoroutine();
        _flashCoroutine = StartCoroutine(Flash());
    }

    private void OnDisable()
    {
        if(_spawnedGameObject.Count > 0)
        {
            while (_spawnedGameObject.Count != 0)
            {
                Destroy(_spawnedGameObject.Dequeue());
            }
        }

        TryToStopCoroutine();
    }

    void TryToStopCoroutine()
    {
        if (_flashCoroutine != null)
            StopCoroutine(_flashCoroutine);
    }

    IEnumerator Flash()
    {
        _uiFlash = Instantiate(UiButtonHorizontalFlashPrefab, FlashHolder);
        _spawnedGameObject.Enqueue(_uiFlash.gameObject);

        _uiFlash.transform.SetAsLastSibling();
        // Real-time waits ignore Time.timeScale. With TimeBetweenFlashes 5 each cycle shows the
        // flash for 1 s, then pauses 4 s.
        yield return new WaitForSecondsRealtime(1.0f);

        Destroy(_uiFlash.gameObject);
        _spawnedGameObject.Dequeue();

        _uiFlash = null;
        yield return new WaitForSecondsRealtime(TimeBetweenFlashes - 1.0f);

        if (!IsOneTimeFlashing)
        {
            // Each cycle starts a new coroutine and stores it, so TryToStopCoroutine always stops
            // the current one.
            _flashCoroutine = StartCoroutine(Flash());
        }

    }
}
