/*
 * Toggles the EnableGaussianBlur shader keyword on the assigned material each time Q is pressed.
 */
using UnityEngine;

public class TestInput : MonoBehaviour
{
    public Material YUVRender;
    /// <summary>
    /// Tracks whether the keyword is currently enabled; it starts false, so the first press turns
    /// the blur on.
    /// </summary>
    bool changeRender = false;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("q"))
        {
            if (changeRender)
            {
                YUVRender.DisableKeyword("EnableGaussianBlur");
                changeRender = false;
            }
            else
            {
                YUVRender.EnableKeyword("EnableGaussianBlur");
                changeRender = true;
            }
        }
    }
}
