/*
 * Loads audio clips from Resources once in Awake and plays them on request through one shared
 * AudioSource, reached through the static Instance. Named effects sit in one dictionary, while
 * footsteps, breakable tiles, voices and magic each have their own bank, from which a clip is
 * picked at random. Every play method first checks a mute flag that is kept in PlayerPrefs. It
 * then sets volume and pitch on the shared source before PlayOneShot, so no call depends on the
 * settings an earlier call left behind. Footsteps are throttled by a wall-clock millisecond
 * timestamp, and all collections exist only after Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoiseMaker : MonoBehaviour {
    /// <summary>
    /// Reassigned by every Awake, so it points at the most recently awakened NoiseMaker.
    /// </summary>
    public static NoiseMaker Instance;

    #region sounds

    /// <summary>
    /// Every play method sets this source's volume and pitch and then calls PlayOneShot on it.
    /// </summary>
    public AudioSource efxSource;

    /// <summary>
    /// Keyed by the names passed to Play. A value is null when its Resources path failed to load,
    /// and Play reports that case separately from an unknown name.
    /// </summary>
    Dictionary<string, AudioClip> sounds;

    #endregion

    #region unique sounds

    /// <summary>
    /// Breakable-tile clips grouped by the part of their name before the first underscore, so clips
    /// Sign_1 and Sign_2 both go into the list under Sign.
    /// </summary>
    private Dictionary<string, List<AudioClip>> breakingSounds;
    private AudioClip[] walkingSounds;
    private AudioClip[] monsterWalkingSounds;
    private AudioClip[] playerReactionSounds;
    /// <summary>
    /// Used instead of playerReactionSounds whenever the player's characterAvatar is not 0.
    /// </summary>
    private AudioClip[] playerReactionSoundsFemale;
    private AudioClip[] monsterReactionSounds;
    /// <summary>
    /// Holds every clip found in the magic elixir folder, and PlayRandomMagicSound picks one
    /// uniformly.
    /// </summary>
    private List<AudioClip> magicSounds;

    #endregion

    // whether or not all sound is muted
    private bool isMuted;

    /// <summary>
    /// Footstep pitch is drawn between these two bounds, around the normal pitch of 1.
    /// </summary>
    public float lowPitchRange = .55f;
    public float highPitchRange = 1.45f;
    /// <summary>
    /// Footstep calls that come within this many milliseconds of the last accepted one are dropped,
    /// counted separately for the player and for monsters.
    /// </summary>
    private long minTimeBetweenWalks = 150; // 150 milliseconds
    /// <summary>
    /// Milliseconds since the Unix epoch at the last accepted footstep. Awake seeds the player's
    /// value, so a player step within 150 ms of Awake is dropped. The monster value starts at 0, so
    /// the first monster step always plays.
    /// </summary>
    private long lastTimeWalked = 0;
    private long lastTimeMonsterWalked = 0;

    /// <summary>
    /// Unix epoch in UTC, used by CurrentTimeMillis so the throttle does not depend on the local
    /// time zone.
    /// </summary>
    System.DateTime Jan1st1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    
    /// <summary>
    /// Builds all lookup tables and banks, so no play method may run before this.
    /// </summary>
    void Awake () {
        // control of this script is given to the new instance
        if (Instance != this) {
            // Destroy on a component removes only that NoiseMaker component, not its GameObject,
            // and leaves the newest instance in charge.
            Destroy(Instance);
        }
        Instance = this;

        // Mute persists between sessions, and any stored value other than 1 counts as unmuted.
        isMuted = PlayerPrefs.GetInt("isMuted", 0) == 1;

        // initialize sounds
        sounds = new Dictionary<string, AudioClip>();
        // Dictionary.Add throws on a duplicate key, so each name here must be unique. Different
        // names may share one clip path, as Prick and Sword do, and a path that fails to load
        // still adds its name with a null clip.
        sounds.Add("Open Door", Resources.Load<AudioClip>("SoundFX/creaking_door"));
        sounds.Add("Button", Resources.Load<AudioClip>("SoundFX/kenneyui/click3"));
        sounds.Add("Light Click", Resources.Load<AudioClip>("SoundFX/kenneyui/click4"));
        sounds.Add("Perk Up", Resources.Load<AudioClip>("SoundFX/rpg/Voices/Voices 1-Audio"));
        sounds.Add("Open Chest", Resources.Load<AudioClip>("SoundFX/rpg/Actions/DoorOpen"));
        sounds.Add("Prick", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/Sword1"));
        sounds.Add("Small Coins", Resources.Load<AudioClip>("SoundFX/kenneyrpg/handleCoins"));
        sounds.Add("Level Up", Resources.Load<AudioClip>("SoundFX/retro/VideoGameSFX_powerup_01"));
        sounds.Add("Unlock Class", Resources.Load<AudioClip>("SoundFX/retro/VideoGameSFX_plink_07"));
        sounds.Add("Pick Up Card", Resources.Load<AudioClip>("SoundFX/casino/cardSlide1"));
        sounds.Add("End Turn", Resources.Load<AudioClip>("SoundFX/woosh/woosh1"));
        sounds.Add("No Energy", Resources.Load<AudioClip>("SoundFX/rpg/Crafting/Items4"));
        sounds.Add("Coins", Resources.Load<AudioClip>("SoundFX/rpg/Actions/Coins1"));
        sounds.Add("Shopkeeper", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesPitch 8-Audio"));
        sounds.Add("You Died", Resources.Load<AudioClip>("SoundFX/retro/VideoGameSFX_whoopCrash_01"));
        sounds.Add("You Won", Resources.Load<AudioClip>("SoundFX/retro/VideoGameSFX_powerup_02"));
        sounds.Add("Potion", Resources.Load<AudioClip>("SoundFX/rpg/MagicElixir/MagicElixirWater3"));
        sounds.Add("Shield", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/SwordShield1"));
        sounds.Add("Sword", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/Sword1"));
        sounds.Add("Fireball", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicFire1"));
        sounds.Add("Bow", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/AttackBow1"));
        sounds.Add("Axe", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/Axe1"));
        sounds.Add("Grunt", Resources.Load<AudioClip>("SoundFX/rpg/Voices/Voices 2-Audio"));
        sounds.Add("Throw Potion", Resources.Load<AudioClip>("SoundFX/rpg/Crafting/DropPotion1"));
        sounds.Add("Club", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/AxeBlow10"));
        sounds.Add("Shuffle", Resources.Load<AudioClip>("SoundFX/casino/cardOpenPackage1"));
        sounds.Add("Wood", Resources.Load<AudioClip>("SoundFX/rpg/Crafting/BlowaxeWood 1"));
        sounds.Add("Summon", Resources.Load<AudioClip>("SoundFX/rpg/MagicElixir/MagicElixirDark3"));
        sounds.Add("Transmute", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicEarth1"));
        sounds.Add("Block", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 11-Audio"));
        sounds.Add("Dodge", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesPitch 1-Audio"));
        sounds.Add("Charge Up", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 23-Audio"));
        sounds.Add("Tiny Attack", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesPitch 23-Audio"));
        sounds.Add("Medium Bite", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 2-Audio"));
        sounds.Add("Medium Sword", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/Sword4"));
        sounds.Add("Medium Attack", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 1-Audio"));
        sounds.Add("Medium Magic", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicWater1"));
        sounds.Add("Medium Bash", Resources.Load<AudioClip>("SoundFX/rpg/Voices/Voices 5-Audio"));
        sounds.Add("Big Attack", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 16-Audio"));
        sounds.Add("Big Sword", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/AxeBlow10"));
        sounds.Add("Big Magic", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicElectric3"));
        sounds.Add("Ice Magic", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicFrost5"));
        sounds.Add("Crossbow", Resources.Load<AudioClip>("SoundFX/rpg/Attacks/AxeBlow7"));
        sounds.Add("Vampiric", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicDark1"));
        sounds.Add("Horcrux", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicDark8"));
        sounds.Add("Magic Fire", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicFire2"));
        sounds.Add("Electric Magic", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicElectric7"));
        sounds.Add("Thud", Resources.Load<AudioClip>("SoundFX/rpg/Actions/ExplosionStone3"));
        sounds.Add("Atonal Attack", Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesPitch 3-Audio"));
        sounds.Add("Bar Fight", Resources.Load<AudioClip>("SoundFX/JansMagicalSoundStudio/BarFight"));
        sounds.Add("AtlasCleaver", Resources.Load<AudioClip>("SoundFX/JansMagicalSoundStudio/AtlasCleaver"));
        sounds.Add("Avalanche", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicFrost10"));
        sounds.Add("Mushroom", Resources.Load<AudioClip>("SoundFX/rpg/MagicElixir/MagicElixirFire4"));
        sounds.Add("IceMace", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicFrost7"));
        sounds.Add("MagicHelm", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicEarth4"));
        sounds.Add("MagicTome", Resources.Load<AudioClip>("SoundFX/rpg/MagicElixir/MagicElixirDark4"));
        sounds.Add("FiryShield", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicFire8"));
        sounds.Add("Skull", Resources.Load<AudioClip>("SoundFX/rpg/MagicElixir/MagicElixirDark3"));
        sounds.Add("AntiMagic", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicFire7"));
        sounds.Add("DragonsRage", Resources.Load<AudioClip>("SoundFX/rpg/Magic/MagicFire5"));

        // specialized sound banks
        breakingSounds = new Dictionary<string, List<AudioClip>>();
        // Loads every clip in the folder, and each is filed under the base name of its clip name.
        AudioClip[] clips = Resources.LoadAll<AudioClip>("SoundFX/BreakableTiles");
        foreach(AudioClip clip in clips){
            string baseName = getBaseName(clip.name);
            List<AudioClip> soundList;
            // TryGetValue leaves soundList null when the key is absent, so the check below creates
            // and registers a new list on the first clip of each base name.
            breakingSounds.TryGetValue(baseName, out soundList);
            if (soundList == null)
            {
                soundList = new List<AudioClip>();
                breakingSounds.Add(baseName, soundList);
            }
            soundList.Add(clip);
        }

        // Random.Range with ints excludes the upper bound, so Range(0, Length) below picks index 0 or
        // 1.
        walkingSounds = new AudioClip[2];
        walkingSounds[0] = Resources.Load<AudioClip>("SoundFX/kenneyrpg/footstep01");
        walkingSounds[1] = Resources.Load<AudioClip>("SoundFX/kenneyrpg/footstep02");

        monsterWalkingSounds = new AudioClip[2];
        monsterWalkingSounds[0] = Resources.Load<AudioClip>("SoundFX/rpg/FootstepsMonsters/StepsMonstersRock 1-Audio");
        monsterWalkingSounds[1] = Resources.Load<AudioClip>("SoundFX/rpg/FootstepsMonsters/StepsMonstersRock 2-Audio");

        // Three reaction voices for avatar 0, and the array below holds the alternative set.
        playerReactionSounds = new AudioClip[3];
        playerReactionSounds[0] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/Voices 6-Audio");
        playerReactionSounds[1] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/Voices 8-Audio");
        playerReactionSounds[2] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/Voices 9-Audio");

        playerReactionSoundsFemale = new AudioClip[3];
        playerReactionSoundsFemale[0] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesPitch 6-Audio");
        playerReactionSoundsFemale[1] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesPitch 7-Audio");
        playerReactionSoundsFemale[2] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesPitch 13-Audio");

        // Five monster reaction clips, each equally likely.
        monsterReactionSounds = new AudioClip[5];
        monsterReactionSounds[0] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 8-Audio");
        monsterReactionSounds[1] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 13-Audio");
        monsterReactionSounds[2] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 18-Audio");
        monsterReactionSounds[3] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesMonsters 19-Audio");
        monsterReactionSounds[4] = Resources.Load<AudioClip>("SoundFX/rpg/Voices/VoicesPitch 2-Audio");

        // Every clip in the folder joins the pool, in the order LoadAll returns them.
        magicSounds = new List<AudioClip>(Resources.LoadAll<AudioClip>("SoundFX/rpg/MagicElixir"));

        // Starts the player throttle at load time, which blocks footsteps for the first 150 ms.
        lastTimeWalked = CurrentTimeMillis();
    }

    /// <summary>
    /// Plays a named effect at full volume and normal pitch. It does nothing when muted or when the
    /// name is null or empty, and logs a different message for an unknown name than for a known
    /// name whose clip is null.
    /// </summary>
    public void Play(string soundName)
    {
        if (isMuted || string.IsNullOrEmpty(soundName)) { return; }

        AudioClip soundClip;
        bool success = sounds.TryGetValue(soundName, out soundClip);
        if (success){
            if (soundClip == null){
                Debug.Log("No resource was initialized for " + soundName);
                return; 
            }

            // Resets the values that footstep calls leave on the shared source, namely volume 0.3
            // or 0.7 and a random pitch.
            efxSource.volume = 1.0f;
            efxSource.pitch = 1.0f;
            efxSource.PlayOneShot(soundClip);
        }
        else{
            Debug.Log("Sound for " + soundName + " not found");
        }
    }

    /// <summary>
    /// Plays one of the player footstep clips at 0.3 volume and a random pitch, at most once per
    /// 150 ms.
    /// </summary>
    public void PlayWalkingSound()
    {
        if (isMuted) { return; }

        // Example: last accepted step at 1000 ms and a call at 1100 gives 100, below 150, so it is
        // dropped. A call at 1160 plays and moves the mark to 1160.
        if (CurrentTimeMillis() - lastTimeWalked < minTimeBetweenWalks) { return; }
        lastTimeWalked = CurrentTimeMillis();

        float randomPitch = Random.Range(lowPitchRange, highPitchRange);
        efxSource.pitch = randomPitch;
        efxSource.volume = 0.3f;
        efxSource.PlayOneShot(walkingSounds[UnityEngine.Random.Range(0, walkingSounds.Length)]);
    }

    /// <summary>
    /// Same as PlayWalkingSound but with its own timestamp and clip bank, and louder at 0.7, so a
    /// monster step never blocks a player step.
    /// </summary>
    public void PlayMonsterWalkingSound()
    {
        if (isMuted) { return; }

        if (CurrentTimeMillis() - lastTimeMonsterWalked < minTimeBetweenWalks) { return; }
        lastTimeMonsterWalked = CurrentTimeMillis();

        float randomPitch = Random.Range(lowPitchRange, highPitchRange);
        efxSource.pitch = randomPitch;
        efxSource.volume = 0.7f;
        efxSource.PlayOneShot(monsterWalkingSounds[UnityEngine.Random.Range(0, monsterWalkingSounds.Length)]);
    }

    /// <summary>
    /// Accepts a full clip name or a base name, since both Sign_3 and Sign map to the Sign bank,
    /// then plays a uniformly random clip from that bank.
    /// </summary>
    public void PlayBreakingSound(string soundName){
        if (isMuted) { return; }

        List<AudioClip> soundList; 
        breakingSounds.TryGetValue(getBaseName(soundName), out soundList);
        // Returns silently for a bank that was never loaded.
        if (soundList == null || soundList.Count == 0) { return; } 

        // choose a random sound effect from the bank
        AudioClip audio = soundList[Random.Range(0, soundList.Count)];
        if (audio != null) {
            efxSource.volume = 1.0f;
            efxSource.pitch = 1.0f;
            efxSource.PlayOneShot(audio);
        }
    }

    public void PlayRandomMagicSound(){
        if (isMuted) { return; }

        efxSource.volume = 1.0f;
        efxSource.pitch = 1.0f;
        efxSource.PlayOneShot(magicSounds[Random.Range(0, magicSounds.Count)]);
    }

    /// <summary>
    /// Picks a bank by the player's characterAvatar: 0 uses playerReactionSounds and any other
    /// value uses the alternative set.
    /// </summary>
    public void PlayRandomPlayerReactionSound(){
        if (isMuted) { return; }

        efxSource.volume = 1.0f;
        efxSource.pitch = 1.0f;
        AudioClip sound;
        if (Player.GetInstance().characterAvatar == 0){
            sound = playerReactionSounds[Random.Range(0, playerReactionSounds.Length)];
        } else{
            sound = playerReactionSoundsFemale[Random.Range(0, playerReactionSoundsFemale.Length)];
        }      

        efxSource.PlayOneShot(sound);
    }

    public void PlayRandomMonsterReactionSound(){
        if (isMuted) { return; }

        efxSource.volume = 1.0f;
        efxSource.pitch = 1.0f;
        efxSource.PlayOneShot(monsterReactionSounds[Random.Range(0, monsterReactionSounds.Length)]);
    }

    /// <summary>
    /// Flips and saves the flag at once. Clips already playing are not stopped, because only later
    /// play calls read it.
    /// </summary>
    public void ToggleMute () {
        isMuted = !isMuted;
        PlayerPrefs.SetInt("isMuted",isMuted ? 1 : 0);
    }    

    public bool IsMuted(){
        return isMuted;
    }

    // signal files have form Sign_1, return Sign
    private string getBaseName(string fullname){
        // Cuts at the first underscore only, so Big_Rock_2 gives Big. A name with no underscore
        // comes back unchanged.
        if (!fullname.Contains("_")) { return fullname; }

        return fullname.Substring(0,fullname.IndexOf("_"));
    }

    long CurrentTimeMillis(){
        // UTC milliseconds since the epoch, truncated to long, used only to compare footstep
        // times.
        return (long) (System.DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
    }
}
