using UnityEngine;

/// <summary>
/// At start, forces the default clip of each legacy Animation to double speed; SpeedPerAnimation is
/// not read.
/// </summary>
public class AnimationController : MonoBehaviour
{


    public Animation[] Animations;
    public int[] SpeedPerAnimation;


    void Start()
    {
        for (int i = 0; i < Animations.Length; i++)
        {

            Debug.Log(Animations[i].name + "animation name");
            // The empty-string indexer selects the component's default clip.
            Animations[i][string.Empty].speed = 2;
        }
    }
}
