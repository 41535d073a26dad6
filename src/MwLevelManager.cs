/*
 * Converts a stage size from grid cells to world units and sets the level bounds to cover it,
 * shifted half a cell left.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

public class MwLevelManager : LevelManager
{
    public Vector2 StageSize
    {
        set
        {
            var fixedStageSize = StageManager.FixedGrid(value);
            LevelBounds = new Bounds(fixedStageSize / 2 + Vector3.left * Constant.GridRatioX * 0.5f, fixedStageSize);
        }
    }
}
