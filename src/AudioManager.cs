/*
 * Loads clips labelled "Sfx" and "Bgm" through Addressables and plays them. Effects go to a pool
 * of AudioSources, and music goes to one source with a one-step undo. Each clip's name is parsed
 * into its enum value, so InitCo must finish before any play call, and two clips with the same
 * name make Dictionary.Add throw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class AudioManager : MonoSingleton<AudioManager>
{
    public AudioSource sourceBgm;
    public AudioSource[] sourceSfxs;

    Dictionary<SFXType, AudioClip> sfxs = new Dictionary<SFXType, AudioClip>();
    Dictionary<BGMType, AudioClip> bgms = new Dictionary<BGMType, AudioClip>();

    public IEnumerator InitCo()
    {
        sfxs.Clear();
        bgms.Clear();

        var op = Addressables.LoadAssetsAsync<AudioClip>("Sfx", (clip) => {
            sfxs.Add(ClientUtil.ParseEnum<SFXType>(clip.name), clip);
        });
        yield return op;

        op = Addressables.LoadAssetsAsync<AudioClip>("Bgm", (clip) => {
            bgms.Add(ClientUtil.ParseEnum<BGMType>(clip.name), clip);
        });
        yield return op;
    }

    public void PlaySoundEffect(SFXType sfxName, bool fadeInOut = false)
    {
        sfxs.TryGetValue(sfxName, out AudioClip clip);
        if (clip == null)
        {
            Debug.Log("SFX Not Found:" + sfxName);
            return;
        }

        // The first idle source is taken. When all are busy, source 0 is cut off and reused, so at
        // most sourceSfxs.Length effects overlap.
        AudioSource source = null;
        foreach (var sourceSfx in sourceSfxs)
        {
            if (!sourceSfx.isPlaying)
            {
                source = sourceSfx;
                break;
            }
        }

        if(source == null)
        {
            source = sourceSfxs[0];
        }

        source.Stop();
        source.clip = clip;
        source.Play();
    }

    private BGMType lastBgm;

    private BGMType currentBgm;
    public void SwitchBackgroundMusic(BGMType bgmName, bool isUndo = false, bool fadeInOut = false)
    {
        // currentBgm and lastBgm change before the clip check, so a missing clip still counts as
        // current. Undo calls keep lastBgm. After switching from A to B, one revert plays A, and a
        // second revert does nothing because A is already current.
        if (bgmName == currentBgm) return;

        if (!isUndo) lastBgm = currentBgm;
        currentBgm = bgmName;

        bgms.TryGetValue(bgmName, out var clip);
        if (clip == null)
        {
            Debug.LogError("BGM Not Found:" + bgmName);
            return;
        }

        sourceBgm.Stop();
        sourceBgm.clip = clip;
        sourceBgm.Play();
    }
    public void RevertLastBackgroundMusic()
    {
        Debug.Log("revert:" + lastBgm);
        if (lastBgm == BGMType.None) return;
        SwitchBackgroundMusic(lastBgm, true);
    }


    public bool Volume
    {
        get
        {
            // True only when the music volume is exactly 1. The setter turns every source fully on
            // or off and calls Play on the music source again.
            return Mathf.Abs(sourceBgm.volume - 1f) < float.Epsilon;
        }
        set
        {
            float volume = value ? 1 : 0;
            sourceBgm.volume = volume;
            sourceBgm.Play();

            foreach (var sourceSfx in sourceSfxs)
            {
                sourceSfx.volume = volume;
            }
        }
    }
}
