/*
 * Opens the level exit once the key object turns inactive and changes the gate's look when the
 * coin target is reached. Each frame, Update feeds the key's active flag and the coin count into
 * the write-only GoalEnabled and FullPotion properties. These swap the door sprite, toggle the
 * collider and key balloon, and switch the gate outline color and heart effect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelGoal : MonoBehaviour
{
    public BoxCollider2D Collider;
    public GameObject KeyBalloon;
    public GameObject KeyItem;
    public SpriteRenderer Door;
    public Sprite OpenedDoor;
    public Sprite ClosedDoor;

    [SerializeField]
    private GameObject _gateEffects;
    [SerializeField]
    private GameObject _heartEffect;

    // Start is called before the first frame update
    private void Start()
    {
        FullPotion = false;
        GoalEnabled = false;
        // Hides the gate effects even when Collider or KeyBalloon is unset, because GoalEnabled
        // then changes nothing.
        _gateEffects.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
        if(KeyItem)
        {
            GoalEnabled = !KeyItem.activeSelf;
        }

        FullPotion = SceneManager.GetActiveScene().name == "Game" && GameController.CurrentCoins >= Constant.MaxStageCoins;
    }

    private bool GoalEnabled
    {
        set
        {
            if (Collider && KeyBalloon)
            {
                Door.sprite = (value) ? OpenedDoor : ClosedDoor;

                Collider.enabled = value;
                if (KeyBalloon != null)
                {
                    KeyBalloon.SetActive(!value);
                }
                _gateEffects.SetActive(value);
            }
        }
    }

    public bool FullPotion
    {
        set
        {
            _heartEffect.SetActive(value);
            _gateEffects.GetComponent<Renderer>().material.SetColor("_OutlineColor", value ? new Color(1, 0.49411765f, 0.90588236f) : new Color(0, 0.5019608f, 1));
        }
    }
}
