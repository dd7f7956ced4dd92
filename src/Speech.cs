/*
 * Data holder that pairs a Situation with its candidate texts; Init sets both and copies the given
 * list, so later changes to the caller's list do not affect it.
 */
using System.Collections.Generic;
using UnityEngine;


    [System.Serializable]
    public class Speech : MonoBehaviour
    {
        [HideInInspector]
        public int Id;
        [HideInInspector]
        public Situation Situation;
        [System.NonSerialized]
        [HideInInspector]
        public bool EditorFoldOut;

        [SerializeField]
        private Speech _thisSpeech;
        [HideInInspector]
        public List<string> Texts = new List<string>();

        public Speech()
        {
            _thisSpeech = this;
        }

        public void Init(Situation situation, List<string> texts)
        {
            _thisSpeech = this;
            Situation = situation;
            Texts = new List<string>(texts);
        }
    }
