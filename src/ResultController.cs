/*
 * Drives the stage result screen. It records stage progress in save data, starts the player's
 * celebration animation and counts the stage's coins into a running total kept in a static
 * property. Start sets up the screen and launches AddToTotal. That coroutine waits, counts coins
 * one by one and, for a full haul, plays a heart effect and fades in a gallery image. Pressing
 * Submit skips these steps through the shared _playSkipped flag. Update handles leaving: after a
 * short delay, a cancel key (or Submit once _played is set) advances GameController.StageNumber
 * and fades to the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

public class ResultController : MonoBehaviour
{
    [SerializeField]
    private Localization _localization;

    [SerializeField]
    private SoundManager _soundManager;

    public StageManager StageManager;
    public MwLevelManager MwLevelManager;
    public CoinCounter TotalCoinCounter;
    public CoinCounter AcquireCoinCounter;
    public SceneFader SceneFader;
    public AudioClip JingleSound;
    public AudioClip CoinCountSound;
    public GameObject GameClearMessage;
    public List<ControlHelp> ControlHelps;
    public ControlHelp NextHelp;
    public ControlHelp BackToTitleHelp;

    [SerializeField]
    private ParticleSystem _heartEffect;

    [SerializeField]
    private AudioClip _charmSound;

    [SerializeField]
    private GameObject _showFrame;

    [SerializeField]
    private Image _galleryImage;

    [SerializeField]
    private Text _situationText;

    public LapSplit LapSplit;

    [SerializeField]
    private List<Sprite> _gallerySprites;

    [SerializeField]
    private GameObject _saveLaptimeButton;

    /// <summary>
    /// Running coin total across stages; static so it survives scene loads.
    /// </summary>
    public static int TotalCoins
    {
        get;
        set;
    }

    private bool initialized;
    private int firstTotalCoins;
    private float _elapsed;
    private bool _decided;
    private bool _played;
    private bool _playSkipped;

    /// <summary>
    /// Runs before the first scene loads, so TotalCoins restarts at zero each play session even if
    /// static values persist between sessions.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void Unload()
    {
        ResultController.TotalCoins = 0;
    }

    private void Awake()
    {
        SaveDataHolder.Load();
        _localization.CurrentLanguage = SaveDataHolder.Language;
    }

    private void Start()
    {
        _soundManager.Initialize();

        GameClearMessage.SetActive(false);
        StageManager.Load(Path.Combine("StageData", "result"));

        _showFrame.SetActive(false);

        // StageNumber is 1-based; save data uses a 0-based index, so stage 1 is index 0.
        int currentIndex = GameController.StageNumber - 1;
        SaveDataHolder.ReachedStageIndex = currentIndex;
        int coins = GameController.CurrentCoins;
        // Only a full haul marks the stage completed; otherwise there is no gallery sequence to
        // wait for, so Submit may leave at once.
        if (coins >= Constant.MaxStageCoins)
        {
            SaveDataHolder.AddCompletedStage(currentIndex);
        }
        else
        {
            _played = true;
        }
        SaveDataHolder.Save();

        Character character = MwLevelManager.Players[0];
        if (coins > 0)
        {
            character.GetComponent<Character>().UseDefaultMecanim = false;
            character.GetComponent<Animator>().SetBool("Acquire", true);
            character.GetComponent<Animator>().SetBool("Idle", false);
        }
        else
        {
            AcquireCoinCounter.gameObject.SetActive(false);
        }
        character.GetComponent<Character>().CharacterType = Character.CharacterTypes.AI;

        _soundManager.PlaySE(JingleSound, 0.75f);

        // Snapshot the old total for the counting animation, then update the static total right
        // away, so a skipped animation still leaves the correct sum.
        firstTotalCoins = ResultController.TotalCoins;
        ResultController.TotalCoins += coins;
        TotalCoinCounter.Count = firstTotalCoins;
        AcquireCoinCounter.Count = coins;

        NextHelp.gameObject.SetActive(false);
        BackToTitleHelp.gameObject.SetActive(false);

        var saveLaptimeButtonActive = false;
        // On the final stage the lap timer is stopped, and the screenshot button appears only if
        // the lap display is visible.
        if (GameController.StageNumber >= Constant.MaxStageNumber)
        {
            LapSplit.StopCount();
            if (LapSplit.Visible)
            {
                saveLaptimeButtonActive = true;
            }
        }
        _saveLaptimeButton.SetActive(saveLaptimeButtonActive);

        StartCoroutine(AddToTotal(firstTotalCoins, coins));
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;

        // Runs once, on the first frame after Start: lowers the player by 0.13 units and freezes
        // it in place.
        if (!initialized)
        {
            var player = MwLevelManager.Players[0];
            player.transform.position += Vector3.down * 0.13f;
            player.GetComponent<Character>().Freeze();
            initialized = true;
        }

        // && binds tighter than ||, so Submit counts only after _played; Escape, Cancel and Pause
        // count at any time.
        var canceled = Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel") ||
                       _played && Input.GetButtonDown("Submit") || Input.GetButtonDown("Player1_Pause");
        // The 0.6-second guard keeps a press carried over from the previous scene from leaving
        // immediately.
        if (canceled && _elapsed > 0.6f)
        {
            _showFrame.SetActive(false);

            var isFinal = GameController.StageNumber >= Constant.MaxStageNumber;
            var nextScene = isFinal ? "TrialEnding" : "Game";
            var duration = Constant.FadeSeconds * (isFinal && !canceled ? 4 : 1);

            // Input keeps arriving during the fade, so _decided makes sure StageNumber is
            // incremented and the fade started only once.
            if (!_decided)
            {
                _decided = true;
                ++GameController.StageNumber;
                StartCoroutine(SceneFader.FadeOut(nextScene, duration));
            }
        }
    }

    public void UnlockCoinXAchievement()
    {
    }

    /// <summary>
    /// Waits up to the given seconds but ends early on Submit; the flag it sets stays true, so
    /// every later wait and loop also ends at once.
    /// </summary>
    private IEnumerator WaitSeconds(float seconds)
    {
        var elapsed = 0.0f;
        while (elapsed < seconds)
        {
            elapsed += Time.deltaTime;
            if (_playSkipped || Input.GetButtonDown("Submit"))
            {
                _playSkipped = true;
                break;
            }
            yield return null;
        }
    }
    
    private IEnumerator AddToTotal(int total, int acquire)
    {
        yield return StartCoroutine(WaitSeconds(0.6f));
        if (GameController.StageNumber < Constant.MaxStageNumber)
        {
            NextHelp.gameObject.SetActive(true);
        }
        yield return StartCoroutine(WaitSeconds(2.4f));

        // Moves one coin per 0.1 s from the acquire counter to the total, e.g. total 10 and
        // acquire 3 shows 11/2, 12/1, 13/0.
        for (var idx = 0; idx < acquire; idx++)
        {
            if (_playSkipped || Input.GetButtonDown("Submit"))
            {
                _playSkipped = true;
                break;
            }
            TotalCoinCounter.Count = total + (idx + 1);
            AcquireCoinCounter.Count = acquire - (idx + 1);
            _soundManager.PlaySE(CoinCountSound, 1);
            yield return new WaitForSeconds(0.1f);
        }
        // Sets the final values directly, so a skipped loop still ends on the right counts.
        TotalCoinCounter.Count = total + acquire;
        AcquireCoinCounter.Count = 0;
        AcquireCoinCounter.gameObject.SetActive(false);

        yield return null;

        Character player = MwLevelManager.Players[0];
        // A full haul switches the player to the Hurt state and runs the heart effect and gallery
        // sequence; any other count returns to idle.
        if (acquire >= Constant.MaxStageCoins)
        {
            player.GetComponent<Animator>().SetBool("Hurt", true);
            player.GetComponent<Animator>().SetBool("Acquire", false);

            // The charm sound and heart effect are left out when skipped, but the gallery is still
            // shown.
            if (!_playSkipped)
            {
                yield return new WaitForSeconds(0.7f);
                _soundManager.PlaySE(_charmSound, 4);
                _heartEffect.Play();
            }

            yield return StartCoroutine(WaitSeconds(1.3f));

            // StageNumber has not been incremented yet (Update does that on leaving), so stage 1
            // shows sprite 0.
            _galleryImage.sprite = _gallerySprites[GameController.StageNumber - 1];
            _situationText.text = Localization.Text($"Situation.{GameController.StageNumber}");
            var frameImage = _showFrame.GetComponent<Image>();
            _showFrame.SetActive(true);
            _soundManager.PlayMusic(Constant.MusicSexy, 1.25f);

            const float duration = 1.0f;
            var elapsed = 0.0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                if (_playSkipped || Input.GetButtonDown("Submit"))
                {
                    _playSkipped = true;
                    break;
                }
                // Alpha rises linearly from 0 to 1 over one second; the frame keeps its grey
                // 200/255 tint.
                var alpha = elapsed / duration;
                frameImage.color = new Color(200.0f / 255, 200.0f / 255, 200.0f / 255, alpha);
                _galleryImage.color = new Color(1, 1, 1, alpha);
                yield return null;
            }
            // Forces full opacity in case the fade loop was skipped partway.
            frameImage.color = new Color(200.0f / 255, 200.0f / 255, 200.0f / 255);
            _galleryImage.color = Color.white;
        }
        else
        {
            player.GetComponent<Animator>().SetBool("Acquire", false);
            player.GetComponent<Animator>().SetBool("Alive", true);
            player.GetComponent<Animator>().SetBool("Idle", true);
        }

        // From here Submit also leaves the screen in Update.
        _played = true;
    }

    public void SaveLaptimeImage()
    {
        StartCoroutine(CaptureLaptime());
    }

    private IEnumerator CaptureLaptime()
    {
        var specialFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
        // The file goes on the desktop, named after the lap split's stop time.
        var path = Path.Combine(specialFolder, "MW-" + LapSplit.StopDateTime.ToString("yyyy-MMdd-HHmm") + ".png");
        var size = new Vector2Int(215, 245);
        // With a 1920x1080 screen this gives x = 1705 and y = 835, and a region 214 by 244 pixels
        // is read from there.
        var x = Screen.width - size.x;
        var y = Screen.height - size.y;
        var texture = new Texture2D(size.x - 1, size.y - 1, TextureFormat.RGB24, false);
        // ReadPixels must wait until the frame has finished rendering, or it may capture an
        // incomplete image.
        yield return new WaitForEndOfFrame();
        texture.ReadPixels(new Rect(x, y, size.x - 1, size.y - 1), 0, 0);
        texture.Apply();
        var png = texture.EncodeToPNG();
        Object.Destroy(texture);
        File.WriteAllBytes(path, png);
    }
}
