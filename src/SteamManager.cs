using UnityEngine;

[DisallowMultipleComponent]

public class SteamManager : MonoBehaviour
{
    /// <summary>
    /// Always returns false.
    /// </summary>
    public static bool Initialized
    {
        get
        {
            return false;
        }
    }
}
