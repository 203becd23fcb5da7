/*
 * Sets rain and lantern for the active scene by name each time this component is enabled, after
 * copying the fog color to the camera background. Forest turns rain on with a 60 range and 1.5
 * intensity; castle and tower turn rain off with a 40 range and intensity 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// ReSharper disable once CheckNamespace
public class SceneSpecificSettings : MonoBehaviour
{
    public GameObject Rain;
    public Light Lantern;
    public Camera PlayerCamera;

    
    private void ApplySettings()
    {

        PlayerCamera.backgroundColor = RenderSettings.fogColor;
        Scene currentScene = SceneManager.GetActiveScene();
        switch (currentScene.name)
        {   
            case "forest":
                Rain.SetActive(true);
                Lantern.range = 60;
                Lantern.intensity = 1.5F;
                break;
            case "castle":
                Rain.SetActive(false);
                Lantern.range = 40;
                Lantern.intensity = 1;
                break;
            case "tower":
                Rain.SetActive(false);
                Lantern.range = 40;
                Lantern.intensity = 1;
                break;
            default:
                // Other scenes turn rain off and set range 40 but leave the lantern's intensity
                // unchanged.
                Rain.SetActive(false);
                Lantern.range = 40;
                break;
        }
    }

    void OnEnable()
    {
        ApplySettings();
    }

}
