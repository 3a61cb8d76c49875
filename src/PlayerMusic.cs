/*
 * Plays the player's sound effects through two AudioSources. The shoot, draw, erase and dig clips
 * go to sfxSource through PlayOneShot, so they can overlap. The swim clip loops on loopSource.
 * Each play method does nothing when its source or clip is unassigned. SetWaterState starts the
 * loop only if it is not playing and stops it only if it is, so repeated calls with the same state
 * change nothing.
 */
using UnityEngine;

public class PlayerMusic : MonoBehaviour
{
    [Header("音效素材")]
    public AudioClip clipShoot; // 射擊
    public AudioClip clipDraw;  // 技能 1: 繪製線段
    public AudioClip clipErase; // 技能 2: 橡皮擦擦除
    public AudioClip clipDig;   // 技能 3: 挖掘
    public AudioClip clipSwim;  // 游泳循環音效

    [Header("音量控制")]
    [Range(0f, 1f)] public float swimVolume = 0.3f; // 游泳音量，預設較低

    [Header("音源設定")]
    public AudioSource sfxSource;  // 用於一次性音效
    public AudioSource loopSource; // 用於循環音效 (游泳)

    // 播放射擊音效
    public void PlayShoot()
    {
        if (sfxSource && clipShoot) sfxSource.PlayOneShot(clipShoot);
    }

    // 播放繪製音效 
    public void PlayDraw()
    {
        if (sfxSource && clipDraw) sfxSource.PlayOneShot(clipDraw);
    }

    // 播放擦除音效 
    public void PlayErase()
    {
        if (sfxSource && clipErase) sfxSource.PlayOneShot(clipErase);
    }

    // 播放挖掘音效 
    public void PlayDig()
    {
        if (sfxSource && clipDig) sfxSource.PlayOneShot(clipDig);
    }

    // 設定游泳狀態 (用於開始或停止循環音效)
    // status: true = 在水裡游泳, false = 在地面移動
    public void SetWaterState(bool status)
    {
        // If the source or clip is missing, the call does nothing, and that includes a request to
        // stop.
        if (loopSource == null || clipSwim == null) return;

        if (status)
        {
            // 如果原本沒在播，就開始播
            if (!loopSource.isPlaying)
            {
                // The clip, loop flag and volume are applied only when playback starts. If
                // loopSource is already playing something, it is left as it is, and a later change
                // to swimVolume is heard only at the next start.
                loopSource.clip = clipSwim;
                loopSource.loop = true;
                loopSource.volume = swimVolume; // 套用較低的音量
                loopSource.Play();
            }
        }
        else
        {
            // 如果在播，就停止
            if (loopSource.isPlaying)
            {
                loopSource.Stop();
            }
        }
    }
}
