/*
 * Singleton component that crossfades background music and pools AudioSources for sound effects.
 * Two music sources swap roles: PlayMusic loads the clip into the idle one and swaps them, then
 * Update fades the new track up to 0.5 and the old one down to 0, stopping it when silent. Sound
 * effects reuse an idle pooled source or add a new one. The music and sound switches persist in
 * PlayerPrefs. Start creates the music sources, so PlayMusic and EnableMusic depend on it having
 * run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public enum MusicOrder
    {
        Start = 0,
        World = 1,
        Fight = 2,
    }

    public static AudioManager Instance;
    public AudioClip AudioClipStart;
    public AudioClip AudioClipWorld;
    public AudioClip AudioClipFight;

    private AudioSource m_curt_music;
    private AudioSource m_prev_music;
    private List<AudioSource> m_srcs = new List<AudioSource>();
    private bool m_enable_music = true;
    private bool m_enable_sound = true;

    void Awake()
    {
        // Instance is assigned in Awake so that other scripts can use it in their own Start.
        Instance = this;

        return ;
    }

    void Start()
    {
        m_curt_music = gameObject.AddComponent<AudioSource>();
        m_curt_music.loop = true;

        m_prev_music = gameObject.AddComponent<AudioSource>();
        m_prev_music.loop = true;
        
        // Saved settings go through the properties so that their side effects apply. A missing key
        // defaults to enabled.
        EnableMusic = PlayerPrefs.GetInt("EnableMusic", 1) == 1;
        EnableSound = PlayerPrefs.GetInt("EnableSound", 1) == 1;

        return ;
    }

    void OnDestroy()
    {
        Instance = null;

        return ;
    }

    void Update()
    {
        // Fading only runs while music is enabled.
        if (EnableMusic == true)
        {
            if (m_prev_music.volume > 0)
            {
                // At deltaTime/4, a volume of 0.5 falls to 0 in about 2 seconds, and fading in
                // takes the same time.
                m_prev_music.volume = Mathf.Max(0, m_prev_music.volume - Time.deltaTime / 4);
                if (m_prev_music.volume == 0)
                {
                    m_prev_music.Stop();
                }
            }
            if (m_curt_music.volume < 0.5f)
            {
                m_curt_music.volume = Mathf.Min(0.5f, m_curt_music.volume + Time.deltaTime / 4);
            }
        }

        return ;
    }

    public bool EnableMusic
    {
        get
        {
            return m_enable_music;
        }
        set
        {
            if (value == false)
            {
                m_curt_music.Stop();
                m_prev_music.Stop();
            }
            else
            {
                m_curt_music.Play();
            }
            m_enable_music = value;

            PlayerPrefs.SetInt("EnableMusic", m_enable_music == true ? 1 : 0);
        }
    }

    public bool EnableSound
    {
        get
        {
            return m_enable_sound;
        }
        set
        {
            if (value == false)
            {
                foreach (AudioSource src in m_srcs)
                {
                    src.Stop();
                }
            }

            // NGUITools.soundVolume follows the same switch, so NGUI's own sounds mute as well.
            NGUITools.soundVolume = value == true ? 1 : 0;

            m_enable_sound = value;
            PlayerPrefs.SetInt("EnableSound", m_enable_sound == true ? 1 : 0);
        }
    }

    public bool IsPlayMusic()
    {
        return m_curt_music.isPlaying;
    }

    public void PlayMusic(MusicOrder music)
    {
        if (EnableMusic == false)
        {
            return ;
        }

        switch (music)
        {
        case MusicOrder.Start:
            m_prev_music.clip= AudioClipStart;
            break;
        case MusicOrder.World:
            m_prev_music.clip = AudioClipWorld;
            break;
        case MusicOrder.Fight:
            m_prev_music.clip = AudioClipFight;
            break;
        }
        // After the swap, the source that was playing becomes the previous one and fades out from
        // its current volume.
        AudioSource tmp = m_prev_music;
        m_prev_music = m_curt_music;
        m_curt_music = tmp;
        
        // The new track starts silent so that Update can fade it in.
        m_curt_music.volume = 0;
        m_curt_music.Play();

        return ;
    }

    public void StopMusic()
    {
        // This only swaps the roles, so the playing track fades out through Update rather than
        // stopping at once.
        if (m_curt_music.isPlaying == true)
        {
            AudioSource tmp = m_prev_music;
            m_prev_music = m_curt_music;
            m_curt_music = tmp;
        }

        return ;
    }

    public AudioSource Play(AudioClip ac, bool loop = false, bool uniq = false, float volumn = 0.5f)
    {
        if (EnableSound == false)
        {
            return null;
        }

        AudioSource src = FindSource(ac, loop, uniq);
        if (src != null)
        {
            // The volume is doubled, so the default of 0.5 plays at 1. Unity clamps
            // AudioSource.volume to the range 0 to 1.
            src.volume = volumn * 2;
            src.Play();
        }

        return src;
    }

    public AudioSource Play(AudioClip ac, bool loop, bool uniq, float volumn, float delay)
    {
        if (EnableSound == false)
        {
            return null;
        }

        AudioSource src = FindSource(ac, loop, uniq);
        if (src != null)
        {
            src.volume = volumn * 2;
            // The delay is given in seconds.
            src.PlayDelayed(delay);
        }

        return src;
    }

    private AudioSource FindSource(AudioClip ac, bool loop, bool uniq)
    {
        // In unique mode, a source that already holds this clip and is playing blocks a second
        // copy by returning null. If that source is idle, it is reused.
        if (uniq == true)
        {
            foreach (AudioSource src in m_srcs)
            {
                if (src.clip == ac)
                {
                    if (src.isPlaying == true)
                    {
                        return null;
                    }
                    else 
                    {
                        src.loop = loop;
                        return src;
                    }
                }
            }
        }

        // Any idle source is reused by swapping its clip.
        foreach (AudioSource src in m_srcs)
        {
            if (src.isPlaying == false)
            {
                src.clip = ac;
                src.loop = loop;
                return src;
            }
        }

        // The pool grows when every source is busy, and this class never removes sources from it.
        AudioSource new_src = gameObject.AddComponent<AudioSource>();
        new_src.clip = ac;
        new_src.loop = loop;
        m_srcs.Add(new_src);

        return new_src;
    }
}
