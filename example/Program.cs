// The start: does the registration scene's part, then runs the player on standard input.
using System;
using UnityEngine;

Scene.Build();
Player.Run(Console.In, Console.Out);

public static class Scene
{
    // The scene's GameObjects, in its order: GuiManager's Start runs before Main's.
    public static void Build()
    {
        new GameObject("GuiManager").AddComponent<GuiManager>();
        new GameObject("XmlManager").AddComponent<XmlManager>();
        new GameObject("SoapManager").AddComponent<SoapManager>();
        new GameObject("Main").AddComponent<Main>();
    }
}
