/*
 * Plain record pairing a screen label with the object it follows.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugStickLabel
    {
        public int Id;
        public GameObject Label;
        public GameObject ToStick;
        public Vector3 Offset;
        public Text Text;
    }
