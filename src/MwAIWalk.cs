/*
 * Turns a walking AI to face left when it faces right.
 */
using MoreMountains.CorgiEngine;

public class MwAIWalk : AIWalk
{
    public void ResetDirection()
    {
        if (GetComponent<Character>().IsFacingRight)
        {
            ChangeDirection();
        }
    }
}
