/*
 * Singleton wrapper over this object's AudioSource. It plays moveSound for 0 and endSound for 1 as
 * one-shots, so overlapping calls don't cut each other off; other values play nothing.
 */
using UnityEngine;

public class ColorLinesSounds : MonoBehaviour
{
    public static ColorLinesSounds Instance;
    AudioSource audioS;

    public AudioClip moveSound;
    public AudioClip endSound;

    public float Field = 60;
    public float Aspect = 2f;

    public float minX;
    public float maxX = 1;

    void Awake()
    {
        Instance = this;
        audioS = GetComponent<AudioSource>();
    }

    public void PlaySound(int sound)
    {
        switch (sound)
        {
            case 0:
                audioS.PlayOneShot(moveSound);
                break;
            case 1:
                audioS.PlayOneShot(endSound);
                break;
        }


    }
}
