/*
 * Switches this renderer's material shader, looked up by name, whenever enabled.
 */
using UnityEngine;

public class TutorialShopChangeMaterial : MonoBehaviour
{

    void OnEnable()
    {
        renderer.material.shader = Shader.Find("ex2D/Alpha Blended");
    }

}
