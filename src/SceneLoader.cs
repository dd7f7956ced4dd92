/*
 * Persistent scene switcher that preloads scenes in the background with activation held and
 * activates them on demand. Load records each requested scene, StartScene either releases a
 * preloaded one or loads synchronously, and OnSceneLoaded fires per-scene events, unloads other
 * preloaded scenes and clears the record. A scene must be preloaded before StartScene for the
 * background load to be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class SceneLoader : DontDestroyOnLoadStaticTagFinderObject
{
	public bool SkipIntro;
	
	static bool _initialized;

    private readonly Dictionary<string, AsyncOperation> _scenesBeeingLoaded = new Dictionary<string, AsyncOperation>();

    public event Action OnMainSceneLoaded;
    public event Action OnIntroSceneLoaded;
    public event Action OnMenuStartLoaded;
	public event Action OnSceneChanged;

	public event Action OnSceneWillBeChanged;
	
	protected override DontDestroyOnLoadStaticTagFinderObjectType _myType =>
		DontDestroyOnLoadStaticTagFinderObjectType.SceneLoader;

	protected override void Awake()
	{
		base.Awake();
		// A duplicate that the base class is destroying must not subscribe to sceneLoaded.
		if (_isBeeingDestroyed)
		{
			return;
		}
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

    /// <summary>
    /// Sceny potencjalnie trzyma się 2 - jedna już załadowana - trzeba unloadować drugą.
    /// </summary>
	private void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        if (loadedScene.name == "SiegeMainScene" && OnMainSceneLoaded != null)
            OnMainSceneLoaded();
        if (loadedScene.name == "IntroScene" && OnIntroSceneLoaded != null)
            OnIntroSceneLoaded();
        if (loadedScene.name == "MenuStart" && OnMenuStartLoaded != null)
            OnMenuStartLoaded();

        // Every other preload whose operation has started is unloaded; an entry still null has not
        // begun loading and is left alone.
        foreach (var scene in _scenesBeeingLoaded)
        {
            if (scene.Key != loadedScene.name)
            {
                if (scene.Value != null)
                {
                    var unload = SceneManager.UnloadSceneAsync(scene.Key);
                }
            }
        }

		OnSceneChanged?.Invoke();

        // The record is emptied after every load, so later preloads start fresh.
        _scenesBeeingLoaded.Clear();
        Resources.UnloadUnusedAssets();
    }
	
	public void PreloadScene(string sceneName)
	{
		StartCoroutine(Load(sceneName));
	}

	public void StartScene(string sceneName)
	{
		OnSceneWillBeChanged?.Invoke();
		if (_scenesBeeingLoaded.ContainsKey(sceneName) && _scenesBeeingLoaded[sceneName] != null)
		{
			// Releases the held load so the scene activates when it finishes; otherwise the scene
			// loads synchronously.
			_scenesBeeingLoaded[sceneName].allowSceneActivation = true;
		}
		else
		{
			SceneManager.LoadScene(sceneName);
		}
	}
	private IEnumerator Load(string sceneName)
	{
        if (!_scenesBeeingLoaded.ContainsKey(sceneName))
		{
            // The null placeholder marks the scene as requested, so a second PreloadScene for the
            // same name does nothing.
            _scenesBeeingLoaded.Add(sceneName, null);
			yield return null;

            var asyncOperation = SceneManager.LoadSceneAsync(sceneName);
	       
            _scenesBeeingLoaded[sceneName] = asyncOperation;
			// With activation off the operation stops short of completion and isDone stays false
			// until StartScene allows it, so this coroutine waits until then.
			asyncOperation.allowSceneActivation = false;

			while (!asyncOperation.isDone)
			{
				yield return null;
			}
		}
	}
	
	void OnApplicationQuit()
	{
		if (StaticTagFinder.GameModeManager == null)
		{
			return;
		}
		
		AnalyticsManager.AddGameQuitAnalytics(StaticTagFinder.GameModeManager.ActualMode, Castle.Day);
	}
}
