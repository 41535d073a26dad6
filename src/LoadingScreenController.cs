using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Jumps straight to the Result scene on its first frame.
/// </summary>
public class LoadingScreenController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SceneManager.LoadScene("Result");
    }

}
