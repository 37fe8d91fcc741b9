/*
 * Keeps the most recently awakened ThemeManager in Instance and writes picked colours into named
 * shader colour properties: four on the sky material and two on the water material.
 */
using UnityEngine;

/// <summary>
/// Scene singleton holding the sky and water materials, whose colours the settings panel picks.
/// </summary>
public class ThemeManager : MonoBehaviour
{
    /// <summary>
    /// Null until an instance has awakened; a later instance replaces it.
    /// </summary>
    public static ThemeManager Instance { get; private set; }

    public Material skyBoxMaterial;
    public Material waterMaterial;

    private void Awake()
    {
        Instance = this;
    }

    public void UpdateSkyBoxTopColor(Color color)
    {
        skyBoxMaterial.SetColor("_SkyColor", color);
    }

    public void UpdateSkyBoxMidColor(Color color)
    {
        skyBoxMaterial.SetColor("_EquatorColor", color);
    }

    public void UpdateSkyBoxBottompColor(Color color)
    {
        skyBoxMaterial.SetColor("_GroundColor", color);
    }

    public void UpdateCloudTopColor(Color color)
    {
        skyBoxMaterial.SetColor("_CloudsLightColor", color);
    }

    public void UpdateWaterFarColor(Color color)
    {
        waterMaterial.SetColor("_Color", color);
    }

    public void UpdateWaterMainColor(Color color)
    {
        waterMaterial.SetColor("_DeepColor", color);
    }
}
