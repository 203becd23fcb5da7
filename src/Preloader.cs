/*
 * On its first frame, loads the scene named menu in place of the current one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Preloader : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadScene("menu");
    }
}
