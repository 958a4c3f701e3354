using UnityEngine;

/// <summary>
/// Background music player, one in each scene that plays music (Floor, EndCredits). Each new
/// instance takes over Instance in Awake, so callers always reach the most recently awakened one.
/// The music on/off setting is the PlayerPrefs key isMusicOn (1 = on, the default), which
/// Settings also reads.
/// </summary>
public class MusicMaker : MonoBehaviour {
    public static MusicMaker Instance;

    /// <summary>
    /// Plays the songs on a loop.
    /// </summary>
    public AudioSource musicSource;

    /// <summary>
    /// The last song asked for, "" before any. It is kept while muted, so unmuting resumes it.
    /// </summary>
    public string currentSong = "";

    private bool isMuted;

    void Awake () {
        // control of this script is given to the new instance
        if (Instance != this) {
            Destroy(Instance);
        }
        Instance = this;

        // A missing key reads as 1, so a fresh install has music.
        isMuted = PlayerPrefs.GetInt("isMusicOn", 1) == 0;
    }

    /// <summary>
    /// Starts the song Resources/Music/&lt;song&gt; from the beginning, looping, and remembers its
    /// name. While muted it only remembers the name. A song whose clip is missing stops the music
    /// and logs.
    /// </summary>
    public void Play(string song) {
        currentSong = song ?? "";
        if (isMuted || currentSong.Length == 0) { return; }

        AudioClip clip = Resources.Load<AudioClip>("Music/" + currentSong);
        if (clip == null) {
            musicSource.Stop();
            Debug.Log("No music was found for " + currentSong);
            return;
        }

        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }

    /// <summary>
    /// Flips the setting and saves it at once. Muting stops the music; unmuting starts the current
    /// song again.
    /// </summary>
    public void ToggleMute () {
        isMuted = !isMuted;
        PlayerPrefs.SetInt("isMusicOn", isMuted ? 0 : 1);

        if (isMuted) {
            musicSource.Stop();
        } else {
            Play(currentSong);
        }
    }

    public bool IsMuted () {
        return isMuted;
    }
}
