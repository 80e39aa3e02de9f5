using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class CVS_Intro : MonoBehaviour
{
    public CanvasGroup _cg;

    void ApplySettings() {
        Screen.SetResolution(640, 960, true);
        QualitySettings.vSyncCount = 0;
        // Invoke runs on scaled time, so after timeScale becomes 1.5 the remaining 0.5 s before
        // FadeOut takes about 0.33 real seconds.
        UnityEngine.Application.targetFrameRate = 33; 
        Time.timeScale = 1.5f;

        MN_Sound.Instance.PlayBGM();
        MN_Sound.Instance.bgmAudio.volume = ObscuredPrefs.GetFloat("BGM_VOLUME", .5f);
        // Effects play at half the stored setting. The 0.5 default gives 0.25.
        MN_Sound.Instance.effectAudio.volume = .5f * ObscuredPrefs.GetFloat("EFFECT_VOLUME", .5f);
    }

    void FadeOut() {
        // This fade is 1 scaled second, about 0.67 real seconds at timeScale 1.5. When it ends,
        // the intro is hidden.
        DOTween.To(() =>  _cg.alpha, x => _cg.alpha = x, 0f, 1f).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
    }

    // Use this for initialization
    void Start()
    {
        _cg.alpha = 1;
        Invoke("FadeOut", 1f);
        // Runs before FadeOut, so display, frame rate and audio are set before the fade starts.
        Invoke("ApplySettings", .5f);
    }
}
