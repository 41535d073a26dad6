/*
 * Coroutines that fade a black overlay Image in and out; callers run them with StartCoroutine and
 * can poll IsFading while either is running. FadeOut also changes the master volume of
 * MMSoundManager during the fade, sets it to 0 at the end, stops the music and loads the next
 * scene. Every referenced component is optional and is skipped when null.
 */
using MoreMountains.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class SceneFader : MonoBehaviour
{
    [SerializeField]
    public Image _fadeImage;
    [SerializeField]
    public MMSoundManager _MMSoundManager;
    [SerializeField]
    private SoundManager _soundManager;
    private bool _isFading = false;
    public bool IsFading { get { return _isFading; } }

    /// <summary>
    /// Alpha falls linearly from 1 toward 0 over totalTime seconds, one step per frame. With
    /// totalTime 0.3 and 0.1-second frames, alpha is 1, about 0.67 and about 0.33, then the image
    /// is cleared and disabled. A totalTime of 0 or less skips the loop.
    /// </summary>
    public IEnumerator FadeIn(float totalTime)
    {
        _isFading = true;
        if(_fadeImage != null)
        {
            _fadeImage.enabled = true;
        }
        float elapsed = 0f;
        float a;
        while (elapsed < totalTime)
        {
            a = 1f - elapsed / totalTime;
            if (_fadeImage != null)
            {
                _fadeImage.color = new Color(0f, 0f, 0f, a);
            }
            
            elapsed += Time.deltaTime;
            yield return null;
        }
        if (_fadeImage != null)
        {
            _fadeImage.color = Color.clear;
            _fadeImage.enabled = false;
        }
        _isFading = false;
    }

    public IEnumerator FadeOut(string nextScene, float totalTime)
    {
        _isFading = true;
        if (_fadeImage != null)
        {
            _fadeImage.enabled = true;
        }

        float firstVolume = 0f;
        if (_MMSoundManager != null)
        {
            firstVolume = _MMSoundManager.GetTrackVolume(MMSoundManager.MMSoundManagerTracks.Master, false);
            _MMSoundManager.SetVolumeMaster(firstVolume);
        }

        float elapsed = 0f;
        while (elapsed < totalTime)
        {
            // Alpha rises from 0 toward 1 as elapsed time approaches totalTime, and the same value
            // scales the master volume.
            var a = elapsed / totalTime;
            if (_fadeImage != null)
            {
                _fadeImage.color = new Color(0f, 0f, 0f, a);
            }
            if(_MMSoundManager != null)
            {
                _MMSoundManager.SetVolumeMaster(firstVolume * a);
            }

            elapsed += Time.deltaTime;
            yield return null;
        }

        // The last frame's alpha is below 1, so the overlay is forced fully opaque here.
        if (_fadeImage != null)
        {
            _fadeImage.color = Color.black;
        }
        if (_MMSoundManager != null)
        {
            _MMSoundManager.SetVolumeMaster(0);
        }
        if (_soundManager != null)
        {
            _soundManager.StopMusic();
        }

        // A null or blank scene name ends the fade with no scene load, leaving the screen black.
        if (!string.IsNullOrWhiteSpace(nextScene))
        {
            SceneManager.LoadScene(nextScene);
        }
        _isFading = false;
    }
}
