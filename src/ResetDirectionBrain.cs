/*
 * Resetting the AI brain also turns the walker to face left.
 */
using MoreMountains.Tools;
using UnityEngine;

public class ResetDirectionBrain : AIBrain
{
    public override void ResetBrain()
    {
        base.ResetBrain();
        GetComponent<MwAIWalk>().ResetDirection();
    }
}
