// Stand-in for the Unity engine's (UnityEngine) animation, audio, rendering (kept, not drawn) and player prefs.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public class Animator : Component
{
    internal List<string> triggers = new();
    Dictionary<string, bool> bools = new();
    internal string state;
    public void SetTrigger(string name) => triggers.Add(name);
    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.GetValueOrDefault(name);
    public void Play(string stateName) => state = stateName;
}

public class AudioClip : Object { }

public class AudioSource : Component
{
    public AudioClip clip;
    /// <summary>
    /// Stays true until Stop, while Unity's isPlaying is read-only and turns false when the clip
    /// ends.
    /// </summary>
    public bool isPlaying;
    internal List<AudioClip> oneShots = new();
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
    public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
}

public class ParticleSystem : Component
{
    internal bool isPlaying;
    public void Play() => isPlaying = true;
}

public class MaterialPropertyBlock
{
    internal Dictionary<string, float> floats = new();
    public void SetFloat(string name, float value) => floats[name] = value;
}

public class SpriteRenderer : Component
{
    public Color color = new(1, 1, 1, 1);
    public bool enabled = true;
    internal Dictionary<string, float> properties = new();
    public void GetPropertyBlock(MaterialPropertyBlock block) => block.floats = new(properties);
    public void SetPropertyBlock(MaterialPropertyBlock block) => properties = new(block.floats);
}

public class Material
{
    public Vector2 mainTextureOffset;
}

public class MeshRenderer : Component
{
    public Material[] materials;
}

public static class PlayerPrefs
{
    internal static string path = "DevSmash.prefs";

    static Dictionary<string, int> Load() =>
        File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new();

    public static int GetInt(string key, int defaultValue = 0) => Load().GetValueOrDefault(key, defaultValue);

    /// <summary>
    /// Rewrites the file on every call; Unity keeps changes in memory until PlayerPrefs.Save or
    /// quit.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        var prefs = Load();
        prefs[key] = value;
        File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
    }
}
