// The scenes the game loads, built the way their scene files would build them: the root objects with the
// project's components, the children that code finds by structure and the references a scene sets from the
// shipped data. Every other serialized reference is left to the engine stand-in's blanks. Missing art
// (materials, audio clips, sprites, punch prefabs) comes blank from Asset. The tests build scenes through here too.
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.AssetProvider = Asset;
    }

    /// <summary>A blank placeholder for art that is not a file under Resources.</summary>
    public static Object Asset(string path, Type type)
    {
        string name = Path.GetFileName(path);
        Object blank = null;
        if (type == typeof(Material)) blank = new Material(Shader.Find(name));
        else if (type == typeof(AudioClip)) blank = new AudioClip { length = 1 };
        else if (type == typeof(Sprite)) blank = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        if (blank != null) blank.name = name;
        return blank;
    }
}
