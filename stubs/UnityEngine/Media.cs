// Stand-in for the Unity engine's ParticleSystem, AudioSource, AudioClip and Animator: nothing plays, the playing state is kept.
namespace UnityEngine;

public class ParticleSystem : Component
{
    public float startDelay;
    public float startLifetime = 5;
    bool m_Playing;

    public bool isPlaying => m_Playing;

    /// <summary>
    /// withChildren also plays the systems on active child objects.
    /// </summary>
    public void Play(bool withChildren = true) => SetPlaying(true, withChildren);

    public void Stop(bool withChildren = true) => SetPlaying(false, withChildren);

    void SetPlaying(bool playing, bool withChildren)
    {
        m_Playing = playing;
        foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[0])
        {
            system.m_Playing = playing;
        }
    }
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    bool m_Playing;
    double m_StartTime;

    /// <summary>
    /// Playing from Play until Stop, or until the clip's length of game time has passed when the
    /// clip has a length and does not loop.
    /// </summary>
    public bool isPlaying => m_Playing && (loop || clip == null || clip.length <= 0 || Engine.time - m_StartTime < clip.length);

    /// <summary>
    /// A disabled source, or one on an inactive object, does not play.
    /// </summary>
    public void Play()
    {
        if (enabled && gameObject.activeInHierarchy)
        {
            m_Playing = true;
            m_StartTime = Engine.time;
        }
    }

    public void Stop() => m_Playing = false;
}

public class AudioClip : Object
{
    /// <summary>
    /// Seconds; 0 (unknown) plays until stopped.
    /// </summary>
    public float length { get; set; }
}

public class Animator : Behaviour
{
    public void Play(string stateName) => lastPlayedState = stateName;

    /// <summary>
    /// Not in Unity: the state last passed to Play, for the host and tests.
    /// </summary>
    public string lastPlayedState { get; private set; }
}
