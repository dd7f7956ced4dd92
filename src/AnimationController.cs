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
            // Indexing by the default clip's name selects the component's default clip.
            Animations[i][Animations[i].clip.name].speed = 2;
        }
    }
}
