// The scenes before play: boot, Story, banner, Title, Credits, instructions.
using UnityEngine;

public static class BootScenes
{
    public static void Register()
    {
        Engine.RegisterScene(HostGame.BootScene, boot);
    }

    private static void boot()
    {
        Build.Go("BootPlaceholder");
    }
}
