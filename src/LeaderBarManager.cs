/*
 * Shows race progress on three sliders with colored face icons. GamePlayManager calls
 * SetSlidersForStart when a search begins and UpdatePlayersProgres every frame during a normal
 * level.
 */
using ToolScripts;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBarManager : MonoBehaviour
{
    public Slider playerSlider;
    public Slider aiSlider1;
    public Slider aiSlider2;

    public Image playerFaceImage;
    public Image aiFaceImage1;
    public Image aiFaceImage2;
    
    public static LeaderBarManager Instance;

    private void Awake()
    {
        // The most recently woken instance becomes Instance.
        Instance = this;
    }

    private void Start()
    {
        // Shows fixed progress values until SetSlidersForStart resets the sliders to 0.
        UpdatePlayersProgres(0.78f, 0.45f,0.33f);
    }

    public void SetSlidersForStart(bool isThreePlaer, Color playerColor, Color aiColor1, Color aiColor2)
    {
        if (isThreePlaer)
        {
            aiSlider2.gameObject.SetActive(true);
        }
        else
        {
            // The second AI's color is still applied to its face image while that slider is
            // hidden.
            aiSlider2.gameObject.SetActive(false);
        }

        playerFaceImage.color = playerColor;
        aiFaceImage1.color = aiColor1;
        aiFaceImage2.color = aiColor2;
        
        playerSlider.value = 0;
        aiSlider1.value = 0;
        aiSlider2.value = 0;
    }
    
    public void UpdatePlayersProgres(float playerProgres, float aiProgres1, float aiProgres2)
    {
        // Progress values are clamped to 0..1 before they reach the sliders.
        playerSlider.value = Mathf.Clamp(playerProgres, 0, 1);
        aiSlider1.value = Mathf.Clamp(aiProgres1, 0, 1);
        aiSlider2.value = Mathf.Clamp(aiProgres2, 0, 1);
    }
}
