// Stand-in for the anti-cheat asset's protected prefs (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs).
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Values go to PlayerPrefs as they are, unlike the asset, which stores them obscured.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }
    }
}
