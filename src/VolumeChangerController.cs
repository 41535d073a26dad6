/*
 * Loads save data, initializes the sound manager, then immediately switches to the SexyTitle
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VolumeChangerController : MonoBehaviour
{
    [SerializeField]
    private SoundManager _soundManager;

    void Start()
    {
        // ロードして設定切り替え
        SaveDataHolder.Load();

        _soundManager.Initialize();

        SceneManager.LoadScene("SexyTitle");
    }
}
