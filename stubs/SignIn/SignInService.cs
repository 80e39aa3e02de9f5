// Stand-in for the platform sign-in service: no account service is here, so no player is ever signed in.
using System;

public static class SignInService
{
    // Nothing to set up: there is no account service here.
    public static void Initialize()
    {
    }

    public static void Authenticate(Action<bool> onDone)
    {
        onDone(false);
    }
}
