/*
 * Holds a whole-number volume step from 0 to VolumeMaxValue and shows it in ValueText.
 * AddVolumeCount, AddVolume and ReduceVolume clamp the step to that range. Values assigned
 * directly through Volume are stored and shown as given. VolumeRatio maps the step to a fraction;
 * for example, step 7 gives 0.7.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeControl : MonoBehaviour
{
    private const int VolumeMaxValue = 10;

    public Text ValueText;

    /// <summary>
    /// 音量を増減する
    /// </summary>
    /// <param name="addValue">増減量</param>
    public void AddVolumeCount(int addValue)
    {
        Volume = Mathf.Clamp(countValue + addValue, 0, VolumeMaxValue);
    }

    /// <summary>
    /// 音量
    /// </summary>
    public int Volume
    {
        get
        {
            return countValue;
        }
        set
        {
            countValue = value;
            ValueText.text = string.Format("{0}", countValue);
        }
    }

    public float VolumeRatio
    {
        get
        {
            return countValue / (float)VolumeMaxValue;
        }
    }

    /// <summary>
    /// 音量を増やす（ボタン方式専用）
    /// </summary>
    public void AddVolume()
    {
        AddVolumeCount(1);
    }

    /// <summary>
    /// 音量を減らす（ボタン方式専用）
    /// </summary>
    public void ReduceVolume()
    {
        AddVolumeCount(-1);
    }

    private int countValue;
}
