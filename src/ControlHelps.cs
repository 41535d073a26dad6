/*
 * Keeps every ControlHelp in Controls showing either the joystick picture or the keyboard picture,
 * and switches them when the player starts using the other kind of input. Start restores the last
 * choice from SaveDataHolder. Update then watches either the keyboard keys or the Player1 axes,
 * depending on isShowJoystickHelp. UpdateHelp applies a switch to all helps, stores it and saves
 * it at once. HideAll deactivates the help objects themselves for start and clear effects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 操作説明ヘルプを表示するUIです。
/// メインカメラの子にしてください
/// </summary>
public class ControlHelps : MonoBehaviour
{
    /// <summary>
    /// ヘルプの一覧
    /// </summary>
    public List<ControlHelp> Controls;

    /// <summary>
    /// ジョイスティック操作の絵を表示するかのフラグ
    /// </summary>
    private bool isShowJoystickHelp;

    /// <summary>
    /// 割り当てられているキーボードのキー
    /// </summary>
    private List<KeyCode> keyboardKeys = new List<KeyCode>
    {
        KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D,
        KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.DownArrow
    };

    private void Start()
    {
        // Loading first means the stored choice is current; assigning it through the setter
        // updates every help without saving again.
        SaveDataHolder.Load();
        ShowJoystickHelp = SaveDataHolder.ShowJoystickHelp;
    }

    private void Update()
    {
        if (isShowJoystickHelp)
        {
            // ジョイスティック表示状態の時にキーボードキーが押されたら、ジョイスティック表示を消す
            foreach (var key in keyboardKeys)
            {
                // GetKeyDown is true only on the frame a key goes down, so a key that stays held
                // causes a single switch.
                if (Input.GetKeyDown(key))
                {
                    UpdateHelp(false);
                    // Return after the first switch so no further keys are checked in this frame.
                    return;
                }
            }
        }
        else
        {
            // キーボード表示状態の時にジョイスティックキーを押したら、ジョイスティック表示にする

            // 上
            bool isUpKeyDown = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow);
            // 下
            bool isDownKeyDown = Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow);
            // A full raw reading of 1 or -1 counts as joystick input only while the matching keys
            // are up. For example, the stick pushed fully up gives v = 1 with W and UpArrow
            // released, so the joystick picture is shown; with W held, the same reading is taken
            // as keyboard input and ignored.
            float v = Input.GetAxisRaw("Player1_Vertical");
            // 縦軸が入力されており、
            // W、Sキーが押下されていない場合
            if (v == 1f && !isUpKeyDown)
            {
                UpdateHelp(true);
            }
            else if (v == -1f && !isDownKeyDown)
            {
                UpdateHelp(true);
            }


            // 左
            bool isLeftKeyDown = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow);
            // 右
            bool isRightKeyDown = Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow);
            float h = Input.GetAxisRaw("Player1_Horizontal");
            // 横軸が入力されており、
            // A、Dキーが押下されていない場合
            if (h == 1f && !isRightKeyDown)
            {
                UpdateHelp(true);
            }
            else if (h == -1f && !isLeftKeyDown)
            {
                UpdateHelp(true);
            }
        }
    }

    /// <summary>
    /// 説明の表示をアップデートする
    /// </summary>
    /// <param name="showJoystickHelp">ジョイスティック操作の絵を表示するか</param>
    private void UpdateHelp(bool showJoystickHelp)
    {
        ShowJoystickHelp = showJoystickHelp;
        SaveDataHolder.ShowJoystickHelp = showJoystickHelp;
        // Every switch is written to the save data at once, so the next Start restores it.
        SaveDataHolder.Save();
    }

    /// <summary>
    /// ジョイスティック操作の絵を表示するかのフラグ
    /// </summary>
    private bool ShowJoystickHelp
    {
        set
        {
            isShowJoystickHelp = value;
            foreach (var control in Controls)
            {
                control.ShowJoystickHelp = value;
            }
        }
    }

    /// <summary>
    /// すべてを非表示にします。
    /// ゲーム開始の演出や、ゲームクリア演出時に使います。
    /// </summary>
    public void HideAll()
    {
        foreach (var control in Controls)
        {
            // This deactivates the ControlHelp objects themselves, while the ShowJoystickHelp
            // setter only toggles their two child pictures, so a later switch does not make them
            // visible again.
            control.gameObject.SetActive(false);
        }
    }
}
