using UnityEngine;

/// <summary>
/// 操作方法を表示するUIです。
/// </summary>
public class ControlHelp : MonoBehaviour
{
    /// <summary>
    /// ジョイスティック操作の方法を描いた絵
    /// </summary>
    public GameObject Joystick;

    /// <summary>
    /// キーボード操作の方法を描いた絵
    /// </summary>
    public GameObject Keyboard;


    /// <summary>
    /// ジョイスティック操作の絵を表示するかのフラグ
    /// </summary>
    public bool ShowJoystickHelp
    {
        set
        {
            // Exactly one of the two pictures is shown at a time.
            Joystick.gameObject.SetActive(value);
            Keyboard.gameObject.SetActive(!value);
        }
    }
}
