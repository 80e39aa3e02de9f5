// Stand-in for the platform sign-in service: no account service is here, so no player is ever signed in.
using System;

public static class SignInService
{
    public static bool IsSignedIn { get; private set; }

    public static void Initialize()
    {
        IsSignedIn = false;
    }

    public static void Authenticate(Action<bool> onDone)
    {
        onDone?.Invoke(IsSignedIn);
    }
}
