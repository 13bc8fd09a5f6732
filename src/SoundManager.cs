/*
 * Plays the game's sounds. One instance, made by MenuManager from a prefab on the first start, is
 * kept across scenes; the static methods reach it. Interface sounds play once through the
 * manager's own AudioSource; ambient music and the lobby's spin loop play through the caller's.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// GetClip maps each value to its serialized clip. A value added here without a case there gets
    /// null, and PlaySound then plays nothing.
    /// </summary>
    public enum Sounds
    {
        Click,
        Woosh,
        Woosh_1,
        WooshLow,
        Win,
        Lose,
        Coins,
        Dollars,
        Experience,
        LevelUp,
        Wheel,
        ItemRecieved,
        CrateShaking,
        CrateUnlock
    }

    /// <summary>
    /// Set only by the first instance to run Awake and cleared when it is destroyed. It is null
    /// before then, which is why every static method checks it first.
    /// </summary>
    public static SoundManager Instance { get; private set; }

    [SerializeField] private AudioClip _click = null;
    [SerializeField] private AudioClip _woosh = null;
    [SerializeField] private AudioClip _woosh1 = null;
    [SerializeField] private AudioClip _wooshLow = null;
    [SerializeField] private AudioClip _win = null;
    [SerializeField] private AudioClip _lose = null;
    [SerializeField] private AudioClip _coins = null;
    [SerializeField] private AudioClip _dollars = null;
    [SerializeField] private AudioClip _experience = null;
    [SerializeField] private AudioClip _levelUp = null;
    [SerializeField] private AudioClip _wheel = null;
    [SerializeField] private AudioClip _itemRecieved = null;
    [SerializeField] private AudioClip _crateShaking = null;
    [SerializeField] private AudioClip _crateUnlock = null;
    /// <summary>
    /// Not part of Sounds; only StartSpinLoop reads it, and only onto the caller's source.
    /// </summary>
    [SerializeField] private AudioClip _spinLoop = null;

    private AudioSource _source;

    /// <summary>
    /// A second copy, such as the prefab loading again with a scene, destroys its own GameObject
    /// and returns before touching Instance, so the first copy keeps its clips and source.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Adds an AudioSource when the prefab lacks one, so the kept instance always has a source
        // once Awake has run.
        _source = GetComponent<AudioSource>();
        if (_source == null)
        {
            _source = gameObject.AddComponent<AudioSource>();
        }
    }

    private void OnDestroy()
    {
        // A duplicate destroyed in Awake also reaches OnDestroy. This check keeps it from clearing
        // the live instance.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private AudioClip GetClip(Sounds sound)
    {
        switch (sound)
        {
            case Sounds.Click: return _click;
            case Sounds.Woosh: return _woosh;
            case Sounds.Woosh_1: return _woosh1;
            case Sounds.WooshLow: return _wooshLow;
            case Sounds.Win: return _win;
            case Sounds.Lose: return _lose;
            case Sounds.Coins: return _coins;
            case Sounds.Dollars: return _dollars;
            case Sounds.Experience: return _experience;
            case Sounds.LevelUp: return _levelUp;
            case Sounds.Wheel: return _wheel;
            case Sounds.ItemRecieved: return _itemRecieved;
            case Sounds.CrateShaking: return _crateShaking;
            case Sounds.CrateUnlock: return _crateUnlock;
        }
        return null;
    }

    public static void PlaySound(Sounds sound)
    {
        if (Instance != null)
        {
            PlaySound(Instance.GetClip(sound));
        }
    }

    public static void PlaySound(AudioClip clip)
    {
        if (Instance != null && Instance._source != null && clip != null)
        {
            // PlayOneShot lets clips overlap on the single source instead of cutting off the one
            // already playing.
            Instance._source.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Loops the clip on the given source; a null clip stops it.
    /// </summary>
    public static void PlayAmbient(AudioSource source, AudioClip clip)
    {
        if (source == null)
        {
            return;
        }

        // Stopping before the swap ends the previous loop. With a null clip, loop is still set to
        // true on the silent source.
        source.Stop();
        source.clip = clip;
        source.loop = true;
        if (clip != null)
        {
            source.Play();
        }
    }

    public static void StartSpinLoop(AudioSource source)
    {
        if (source == null || Instance == null || Instance._spinLoop == null)
        {
            return;
        }

        source.clip = Instance._spinLoop;
        source.loop = true;
        // No Stop comes first. Play on a source that is already playing starts the spin clip again
        // from its beginning.
        source.Play();
    }

    public static void StopSpinLoop(AudioSource source)
    {
        if (source == null)
        {
            return;
        }

        source.Stop();
        // The spin clip stays assigned to the source. Only looping is turned off.
        source.loop = false;
    }
}
