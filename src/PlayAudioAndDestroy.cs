/*
 * Plays a one-shot impact sound and then removes its own object. If no clip is assigned, Start
 * picks a random stone or corpse clash sound by bombardment type, sets a random pitch, plays the
 * sound and schedules destruction after the clip's length. With no clip at all, the object is
 * destroyed at once.
 */
using UnityEngine;

public class PlayAudioAndDestroy : MonoBehaviour
{
    public AudioSource Source;
    public BastionBombardmentType BastionBombardmentType; 

    private void Start()
    {
        if (Source.clip == null)
        {
            if (BastionBombardmentType == BastionBombardmentType.Stones)
            {
                Source.clip = StaticTagFinder.GlobalSoundList.FlyingStoneProjectileClashingSounds[
                    Random.Range(0, StaticTagFinder.GlobalSoundList.FlyingStoneProjectileClashingSounds.Length)];
            }
            else if (BastionBombardmentType == BastionBombardmentType.Corpses)
            {
                Source.clip = StaticTagFinder.GlobalSoundList.FlyingCorpseProjectileClashingSounds[
                    Random.Range(0, StaticTagFinder.GlobalSoundList.FlyingCorpseProjectileClashingSounds.Length)];
            }
        }
        // Pitch varies between 0.8 and 1.1 so repeated impacts sound different.
        Source.pitch = Random.Range(0.8f, 1.1f);
        Source.Play();
        if (Source.clip != null)
        {
            Invoke("DestroyIt", Source.clip.length);
        }
        else
        {
            DestroyIt();
        }
    }

    private void DestroyIt()
    {
        Destroy(gameObject);
    }
}
