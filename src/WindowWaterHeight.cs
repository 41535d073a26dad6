/*
 * Keeps a water level's area constant while a window is partly off screen. The stored height times
 * the full window width gives the area, and CurrentHeight spreads that area over the visible
 * width. Overflow is set only when the right edge is clipped and the level exceeds the maximum.
 */
using UnityEngine;

public class WindowWaterHeight
{
    private float _firstHeight;
    private float _maxWaterHeight;
    public bool Overflow { get; private set; }
    public WindowWaterHeight(float firstHeight, float maxWaterHeight)
    {
        _firstHeight = firstHeight;
        _maxWaterHeight = maxWaterHeight;
    }

    public void ResetWater(float waterHeight)
    {
        _firstHeight = waterHeight;
    }

    public void AddWater(float amount)
    {
        _firstHeight += amount;
    }

    public Vector2 CurrentHeight(WindowRects.WindowRects.Window rect)
    {
        Overflow = false;
        var userWaterArea = _firstHeight * rect.Width;
        if(rect.Left < 0)
        {
            // The 0.25 floor keeps the division finite when almost none of the window is visible.
            var viewWidth = Mathf.Max((rect.Width + rect.Left), 0.25f);
            var y = userWaterArea / viewWidth;
            return new Vector2(rect.Width / 2 - rect.Left, y);
        }
        var screenRect = WindowRects.ScreenRects.ScreenRect((int)rect.Left, (int)rect.Top);
        var rightSide = rect.Left + rect.Width;
        if(rightSide > screenRect.X)
        {
            var viewWidth = Mathf.Max(rect.Width - (rightSide - screenRect.X), 0.25f);
            var y = userWaterArea / viewWidth;
            if(y > _maxWaterHeight)
            {
                // Lowers the stored height so the area just fills the maximum; for example, width
                // 4, visible width 2 and max 3 give a stored height of 1.5.
                _firstHeight = viewWidth * _maxWaterHeight / rect.Width;
                y = _maxWaterHeight;
                Overflow = true;
            }
            return new Vector2(rect.Width / 2 - (rightSide - screenRect.X), y);
        }
        return new Vector2(rect.Width / 2, _firstHeight);
    }

}
