/*
 * Captures the renderer's material and shader in `Awake`, then restores both every `LateUpdate`,
 * undoing shader changes made earlier in each frame.
 */
using UnityEngine;

public class TutorialHelper : MonoBehaviour
{

    private Material copiedMaterial;
    private Shader originalShader;

    void Awake()
    {
        copiedMaterial = renderer.material;
        originalShader = renderer.material.shader;
    }

    void LateUpdate()
    {
        copiedMaterial.shader = originalShader;
        renderer.material = copiedMaterial;
    }
}
