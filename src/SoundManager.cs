/*
 * Drives one audio source for effects and one for music, with a mute flag saved between runs.
 * Awake captures each source's starting volume, and every volume change scales from those values,
 * so calls overwrite each other rather than compound. Music can play an intro once and then a
 * looping track. Effects play either as overlapping one-shots with an optional rate limit or as
 * the source's single assigned clip.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles musics and sfxs.
/// </summary>
public class SoundManager : SingletonMB<SoundManager>
{
    public AudioSource m_EfxSource = null;
    public AudioSource m_MusicSource = null;
    public AudioClip m_ButtonSound = null;

    [Tooltip("When a non-overriding SFX plays, the minimum time since the last play time to be able to play.")]
    public float m_BufferTime = 0.05f;

    private bool m_Muted = false;
    private float m_BaseEfxVolume;
    private float m_BaseMusicVolume;

    private float m_LastPlayTime = 0f;
    private AudioClip m_CurrentClip = null;

    private const string MUTED_KEY = "muted";

    public bool muted { get { return m_Muted; } }

	// Use this for initialization
	void Awake()
    {
        // These are read before anything changes the volumes, so they hold the inspector levels.
        m_BaseEfxVolume = m_EfxSource.volume;
        m_BaseMusicVolume = m_MusicSource.volume;
        // A missing key reads as 0, so a first run starts unmuted.
        m_Muted = PlayerPrefs.GetInt(MUTED_KEY, 0) != 0;
        UpdatedMuteSettings();
	}

    public void HalfMusicVolume(bool _Half)
    {
        if(_Half)
        {
            m_MusicSource.volume = m_BaseMusicVolume * 0.5f;
        }
        else
        {
            m_MusicSource.volume = m_BaseMusicVolume;
        }
    }

    public void ToggleSound()
    {
        m_Muted = !m_Muted;
        UpdatedMuteSettings();

        PlayerPrefs.SetInt(MUTED_KEY, (m_Muted ? 1 : 0));
        PlayerPrefs.Save();
    }

    public void SetGlobalVolume(float _Volume)
    {
        // Both this and HalfMusicVolume rebuild the music volume from the base value, so the last
        // call wins. For example, SetGlobalVolume(0.5) followed by HalfMusicVolume(false) puts
        // music back at full base volume.
        m_MusicSource.volume = m_BaseMusicVolume * _Volume;
        m_EfxSource.volume = m_BaseEfxVolume * _Volume;
    }

    public void PlayMusic(AudioClip _Intro, AudioClip _Loop)
    {
        StartCoroutine(PlayMusicCoroutine(_Intro, _Loop));
    }

    public void PlayMusic(AudioClip clip)
    {
        m_MusicSource.loop = true;
        m_MusicSource.clip = clip;
        m_MusicSource.Play();
    }

    public void StopMusic(AudioClip _StopSound)
    {
        // This cancels a pending intro-to-loop switch, which would otherwise restart music after
        // the stop. It stops every coroutine on this object.
        StopAllCoroutines();
        m_MusicSource.Stop();
        m_CurrentClip = null;

        if(_StopSound != null)
        {
            m_EfxSource.clip = _StopSound;
            m_EfxSource.Play();
        }
    }

    private IEnumerator PlayMusicCoroutine(AudioClip _Intro, AudioClip _Loop)
    {
        m_MusicSource.loop = false;
        m_MusicSource.clip = _Intro;
        m_MusicSource.Play();

        // The wait uses real time so the loop still starts when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(_Intro.length);

        m_MusicSource.loop = true;
        m_MusicSource.clip = _Loop;
        m_MusicSource.Play();
    }

    public void PlaySingle(AudioClip _Clip, bool overridePreviousSound = true)
    {
        // Example with m_BufferTime 0.05: after a play at 10.00, a non-overriding call at 10.03 is
        // dropped. Any overriding call plays and moves the last play time.
        if(!overridePreviousSound && Time.time - m_LastPlayTime < m_BufferTime)
        {
            return;
        }

        m_LastPlayTime = Time.time;
        // PlayOneShot overlaps with whatever the effects source is playing, unlike PlaySound,
        // which replaces the source clip.
        m_EfxSource.PlayOneShot(_Clip);
    }


    public void PlaySound(AudioClip _Clip, bool overridePreviousSound = true)
    {
        m_EfxSource.clip = _Clip;
        m_EfxSource.Play();
    }

    public void StopSound()
    {
        m_EfxSource.Stop();
        m_EfxSource.clip = null;
    }

    public void PlayButtonSound()
    {
        PlaySingle(m_ButtonSound);
    }

    private void UpdatedMuteSettings()
    {
        m_EfxSource.mute = m_Muted;
        m_MusicSource.mute = m_Muted;
    }
}
