/*
 * Declares a persistent object registered under the ChangesetUpdater type. It holds a text prefab,
 * a TextMeshPro text reference, the changeset as a number and as a string, and a flag recording
 * whether setup ran.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;


public class ChangesetUpdater : DontDestroyOnLoadStaticTagFinderObject
{
    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType
    {
        get { return DontDestroyOnLoadStaticTagFinderObjectType.ChangesetUpdater; }
    }

	public GameObject ChangesetTextPrefab;
	private TextMeshProUGUI _tmpTextRef;

	private int _changesetInt;
	private string _changesetStr;
	private bool _wasSettedUp;
}
