/*
 * On Start, if the window is not 1280 by 768, it requests that windowed size and waits for the end
 * of the frame. It then launches move_window.exe and quits. The executable's path is built by
 * dropping the last three backslash-separated parts of the running assembly's location.
 */
using System.Collections;
using System.Reflection;
using System.Text;
using UnityEngine;

public class ScreenResolutionChanger : MonoBehaviour
{

    private void Start()
    {
        StartCoroutine(ChangeResolution());
    }

    private IEnumerator ChangeResolution()
    {
        if (Screen.width != 1280 || Screen.height != 768)
        {
            Screen.SetResolution(1280, 768, false );
            yield return new WaitForEndOfFrame();

            Reboot();
        }
    }

    private void Reboot()
    {
        var exePath = Assembly.GetExecutingAssembly().Location;
        var exeDirs = exePath.Split('\\');
        var sb = new StringBuilder();
        for (int i = 0; i < exeDirs.Length - 3; i++)
        {
            sb.Append(exeDirs[i] + "\\");
        }
        sb.Append("move_window.exe");
        var moveWindow = sb.ToString();
        var info = new System.Diagnostics.ProcessStartInfo
        {
            FileName = moveWindow,
        };
        System.Diagnostics.Process.Start(info);

        Application.Quit();
    }
}
