using UnityEngine;

/// <summary>
/// Player sign-in through the platform's sign-in service.
/// </summary>
public class MN_Google : Singleton<MN_Google>
{
    public void InitializeGPGS()
    {
        SignInService.Initialize();
    }

    public void LoginGPGS()
    {
        SignInService.Authenticate(success => Debug.Log(success ? "sign-in: signed in" : "sign-in: not signed in"));
    }
}
