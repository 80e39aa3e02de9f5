/*
 * Fetches the current Android activity in Awake so other code can call into it.
 */
using UnityEngine;

public class AndroidNative : MonoBehaviour
{
    public AndroidJavaObject _javaObj = null;

    void Awake () {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _javaObj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    }
}
