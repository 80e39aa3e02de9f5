/*
 * Plays sound through a lazily found singleton. Instance returns an existing MN_Sound in the scene
 * or creates a persistent "[MN_Sound]" object. Awake gives it two AudioSources, music at half
 * volume and effects at a quarter, and loads the "bgm" clip once. PlayBGM loops that clip unless
 * isBGMEnable is false, and PlayEffect plays clips from Resources/sound.
 */
using DG.Tweening;
using UnityEngine;

public class MN_Sound : MonoBehaviour
{
    private static MN_Sound instance;
    public AudioSource bgmAudio;
    public AudioSource effectAudio;
    private AudioClip bgm;
    public bool isBGMEnable = true;

    public static MN_Sound Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(MN_Sound)) as MN_Sound;
                if (!instance)
                {
                    GameObject _object = new GameObject();
                    _object.name = "[MN_Sound]";

                    DontDestroyOnLoad(_object);

                    // AddComponent runs Awake at once, so the audio sources exist before the new
                    // instance is returned.
                    instance = _object.AddComponent(typeof(MN_Sound)) as MN_Sound;
                }

            }
            return instance;
        }
    }

    void Awake()
    {
        bgmAudio = gameObject.AddComponent<AudioSource>();
        bgmAudio.volume = 0.5f;
        effectAudio = gameObject.AddComponent<AudioSource>();
        effectAudio.volume = 0.25f;
        bgm = Resources.Load("bgm") as AudioClip;
    }

    public void PlayBGM()
    {
        if (isBGMEnable == false)
            return;

        bgmAudio.clip = bgm;
        bgmAudio.loop = true;
        bgmAudio.Play();
    }

    public void PlayEffect(string fileName = "DM-CGS-21")
    {
        AudioClip audioClip = Resources.Load<AudioClip>("sound/" + fileName);
        // PlayOneShot lets effects overlap on the single effect source; the clip is loaded from
        // Resources on every call.
        effectAudio.PlayOneShot(audioClip);
    }
}
