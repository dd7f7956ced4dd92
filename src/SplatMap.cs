/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

#pragma warning disable 108, 114, 628

public class SplatMap: MonoBehaviour{

	void Start () {
		
	}
	
	void Update () {
		
	}
}
