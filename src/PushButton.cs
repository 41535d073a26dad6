/*
 * Handles a floor button that counts as pressed when the player enters its trigger while jumping
 * and moving down. The owner calls UpdateState each frame. It checks the flag set by
 * OnTriggerEnter2D and the player's Y from the previous call, then hides the button art and plays
 * a sound on a press. The button stays pushed until Release restores it.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class PushButton : MonoBehaviour
{
    private enum State
    {
        Released,
        Pushed,
    }
    [SerializeField]
    private SoundManager _soundManager;
    [SerializeField]
    public GameObject _button;
    [SerializeField]
    private AudioClip _pushedSound;
    [SerializeField]
    private AudioClip _releaseSound;

    private State _state;
    private bool _enter;
    private float _previousPlayerY;

    public bool Pushed {
        get
        {
            return _state == State.Pushed;
        }
    }

    public void Release()
    {
        _button.SetActive(true);
        _state = State.Released;
        _soundManager.PlaySE(_releaseSound, 5);
    }

    public void UpdateState(Character player)
    {
        switch (_state)
        {
            case State.Released:
                if (CheckPushed(player))
                {
                    _button.SetActive(false);
                    _state = State.Pushed;
                    _soundManager.PlaySE(_pushedSound, 5);
                }
                break;
            case State.Pushed:
                break;
        }
        // Recorded on every call in either state, so the next check compares against the previous
        // call's height.
        _previousPlayerY = player.transform.position.y;
    }

    private bool CheckPushed(Character player)
    {
        if (!_enter)
        {
            return false;
        }
        // The entry is consumed by one check, so a later press needs a fresh trigger entry.
        _enter = false;
        if (player.MovementState.CurrentState != CharacterStates.MovementStates.Jumping)
        {
            return false;
        }
        if (player.transform.position.y >= _previousPlayerY)
        {
            return false;
        }
        return true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        _enter = collision.CompareTag("Player");
    }
    
}
