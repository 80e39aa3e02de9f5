using UnityEngine;

/// <summary>
/// Player sign-in through the platform's sign-in service.
/// </summary>
public class MN_Google : MonoBehaviour
{
    private static MN_Google instance;

    public static MN_Google Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(MN_Google)) as MN_Google;
                if (!instance)
                {
                    GameObject _object = new GameObject();
                    _object.name = "[MN_Google]";

                    DontDestroyOnLoad(_object);

                    instance = _object.AddComponent(typeof(MN_Google)) as MN_Google;
                }
            }
            return instance;
        }
    }

    public void InitializeGPGS()
    {
        SignInService.Initialize();
    }

    public void LoginGPGS()
    {
        SignInService.Authenticate(success => Debug.Log(success ? "sign-in: signed in" : "sign-in: not signed in"));
    }
}
