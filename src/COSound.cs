using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sound player. It readies GameSound (its flag arrays, its mood lists, and the numbers
/// of story sounds and of music tracks, which the music boxes of the map data are sized by) and
/// then, each frame, plays the clip of every raised sound flag and lowers the flag. When the music
/// box changes, each music track fades to the box's volume for it over the box's fade time; a
/// restarting box starts its tracks again from the beginning.
/// </summary>
public class COSound : MonoBehaviour
{
    [SerializeField]
    private List<AudioClip> forgeSounds = new List<AudioClip>();
    [SerializeField]
    private List<AudioClip> systemSounds = new List<AudioClip>();
    [SerializeField]
    private List<AudioClip> storySounds = new List<AudioClip>();
    [SerializeField]
    private List<AudioClip> musics = new List<AudioClip>();

    private List<AudioSource> forgeSources;
    private List<AudioSource> systemSources;
    private List<AudioSource> storySources;
    private List<AudioSource> musicSources;
    private float[] musicTargetVolume;
    private float musicFadeTime = 1f;

    void Start()
    {
        // The story's sounds and the music tracks are as many as the player has clips for.
        GameSound.soundCount_story = storySounds.Count;
        GameSound.musicCount = musics.Count;
        GameSound.isSoundStart_forge = new bool[GameSound.soundCount_forge];
        GameSound.isSoundStart_system = new bool[GameSound.soundCount_system];
        GameSound.isSoundStart_story = new bool[GameSound.soundCount_story];
        GameSound.Init();

        forgeSources = MakeSources(forgeSounds, false);
        systemSources = MakeSources(systemSounds, false);
        storySources = MakeSources(storySounds, false);
        musicSources = MakeSources(musics, true);
        musicTargetVolume = new float[musics.Count];

        GameStatus.hasLoadSound = true;
    }

    List<AudioSource> MakeSources(List<AudioClip> clips, bool isMusic)
    {
        List<AudioSource> sources = new List<AudioSource>();
        for (int i = 1; i <= clips.Count; i++)
        {
            GameObject g = new GameObject(clips[i - 1].name);
            g.transform.parent = transform;
            sources.Add(g.AddComponent<AudioSource>());
            sources[i - 1].clip = clips[i - 1];
            sources[i - 1].loop = isMusic;
            sources[i - 1].volume = 0;
        }
        return sources;
    }

    void Update()
    {
        PlayRaisedSounds(GameSound.isSoundStart_forge, forgeSources, GameSound.volume_forge);
        PlayRaisedSounds(GameSound.isSoundStart_system, systemSources, GameSound.volume_other);
        PlayRaisedSounds(GameSound.isSoundStart_story, storySources, GameSound.volume_other);
        UpdateMusic();
    }

    void PlayRaisedSounds(bool[] isSoundStart, List<AudioSource> sources, int volume)
    {
        for (int i = 1; i <= isSoundStart.Length; i++)
        {
            if (isSoundStart[i - 1])
            {
                isSoundStart[i - 1] = false;
                sources[i - 1].volume = volume / 100f;
                sources[i - 1].Play();
            }
        }
    }

    void UpdateMusic()
    {
        // The music data is parsed after this player starts, so a box asked for before then
        // waits.
        if (GameSound.musicBoxChanged && MapDataLib.musicBox != null)
        {
            GameSound.musicBoxChanged = false;
            int boxId = GameSound.nextMusicBoxId;
            musicFadeTime = MapDataLib.musicBox.fadeTime[boxId];
            for (int i = 1; i <= musicSources.Count; i++)
            {
                musicTargetVolume[i - 1] = MapDataLib.musicBox.volume[boxId][i - 1] * GameSound.volume_music / 100f;
                musicSources[i - 1].panStereo = MapDataLib.musicBox.pan[boxId][i - 1];
                if (MapDataLib.musicBox.isRestart[boxId] && musicTargetVolume[i - 1] > 0)
                {
                    musicSources[i - 1].Play();
                }
            }
        }

        for (int i = 1; i <= musicSources.Count; i++)
        {
            AudioSource source = musicSources[i - 1];
            float step = Time.unscaledDeltaTime / Mathf.Max(0.01f, musicFadeTime);
            if (source.volume < musicTargetVolume[i - 1])
            {
                source.volume = Mathf.Min(musicTargetVolume[i - 1], source.volume + step);
            }
            else
            {
                source.volume = Mathf.Max(musicTargetVolume[i - 1], source.volume - step);
            }
            if (source.volume > 0 && !source.isPlaying)
            {
                source.Play();
            }
            else if (source.volume <= 0 && source.isPlaying)
            {
                source.Stop();
            }
        }
    }
}
