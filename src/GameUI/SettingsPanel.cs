/*
 * Provides a tuning screen that writes its controls straight into static settings on
 * GamePlayManager, AIController and FirebaseController, and recolors the theme's sky and water
 * materials. Awake wires navigation, speed, stage, opponent count, custom level text and AI power.
 * Start wires the color targets, level stepping and AI tuning inputs. Show copies the current
 * static values back into the controls whenever UiManager calls it. Both close buttons return to
 * the previous panel and then reinitialize level index 0 with GameManager's current level data.
 */
using AI;
using DataScripts;
using GameUI;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace GameUI
{
    public class SettingsPanel : UiPanelBase
    {
        public Button openSettingsPanel;
        public Button closeSettingsPanel;
        public Button closeSettings2Panel;
        public Slider globalSpeedMultiplier;
        public TextMeshProUGUI globalSpeedMultiplierValue;
        public Slider stageSlider;
        public TextMeshProUGUI stageValue;
        public Slider opponentCountSlider;
        public TextMeshProUGUI opponentCountText;
        public ColorPicker colorPicker;

        public Toggle skyBoxTop;
        public Toggle skyBoxMid;
        public Toggle skyBoxBottom;
        public Toggle cloudTop;
        public Toggle waterFar;
        public Toggle waterMain;

        public TMP_InputField levelDataInputField;
        public Button createLevelButton;
        /// <summary>
        /// Holds the custom level definition as comma-separated integers, seeded in Awake and
        /// replaced on every edit of the input field.
        /// </summary>
        private string _levelText;
        public Toggle useCustomLevelToggle;
        public TextMeshProUGUI levelText;
        public Button nextButton;
        public Button prevButton;
        /// <summary>
        /// Zero-based index into GameManager.allLevels, clamped by the next and previous buttons
        /// and shown one-based in levelText.
        /// </summary>
        public int currentSelectedLevel;
        public TextMeshProUGUI aiInfo;
        public Slider aiSlider;

        public Toggle isFormerAi;
        public TMP_InputField defaultAiMistakeRate;
        public TMP_InputField minAiMistakeRate;
        public TMP_InputField mathPowerofAIpower;
        private void Awake()
        {
            openSettingsPanel.onClick.AddListener(() =>
            {
                UiManager.Instance.ShowPanel(UiManager.UiPanelType.Settings);
            });

            closeSettingsPanel.onClick.AddListener(() =>
            {
                UiManager.Instance.ShowPanel(UiManager.UiPanelType.Previous);
                // Runs after the panel switch, so the previous panel is already showing when the
                // level is reinitialized.
                GamePlayManager.Instance.InitializeLevel(0, GameManager.Instance.GetCurrentLevelData());
            });
            
            // Behaves the same as closeSettingsPanel, so either button can close the screen.
            closeSettings2Panel.onClick.AddListener(() =>
            {
                UiManager.Instance.ShowPanel(UiManager.UiPanelType.Previous);
                GamePlayManager.Instance.InitializeLevel(0, GameManager.Instance.GetCurrentLevelData());
            });

            globalSpeedMultiplier.onValueChanged.AddListener((value) =>
            {
                // Takes the slider value without clamping, so the speed range is whatever the
                // slider's min and max allow; the label shows the raw float.
                GamePlayManager.GlobalSpeedMultiplier = value;
                globalSpeedMultiplierValue.text = value.ToString();
            });
            stageSlider.onValueChanged.AddListener((value) =>
            {
                // The int cast truncates, so 2.7 becomes stage 2; whole-number sliders give exact
                // values.
                GamePlayManager.StartStageFrom = (int)value;
                stageValue.text = $"{value}";
            });

            opponentCountSlider.onValueChanged.AddListener((value) =>
            {
                GamePlayManager.OpponentCount = (int)value;
                opponentCountText.text = $"{value}";
            });

            // Seeds the cache from the initial text, because onValueChanged fires only on later
            // edits.
            _levelText = levelDataInputField.text;
            levelDataInputField.onValueChanged.AddListener((value) =>
            {
                _levelText = value;
            });

            createLevelButton.onClick.AddListener(() =>
            {
                // Splits on commas and parses each part, so "3,5,7" gives obstacle ids [3, 5, 7];
                // an empty entry or any non-numeric part makes int.Parse throw, and no level is
                // built.
                var data = _levelText.Split(',').Select(int.Parse).ToList();
                var level = new Level()
                {
                    levelId = Random.Range(-1000, -500),
                    obstacleIds = data
                };
                GamePlayManager.Instance.InitializeLevel(0,level);
            });

            currentSelectedLevel = 0;
            aiSlider.onValueChanged.AddListener((value) =>
            {
                var ai = (int)value;
                aiInfo.text = "Current AI Level: " + ai;
                // The label and SetAiPower both get the truncated value, so 3.6 shows and applies
                // as AI level 3.
                GamePlayManager.SetAiPower(ai);
            });
        }
        /// <summary>
        /// UiManager.ShowPanel calls this on every panel with true or false, so the refresh below
        /// also runs when this panel is being hidden.
        /// </summary>
        public override void Show(bool value)
        {
            base.Show(value);
            aiInfo.text = "Current AI Level: " + GamePlayManager.AiPower;
            // Assigning a new slider value raises onValueChanged, which sends the value back
            // through SetAiPower; a stored power outside the slider's range is clamped first.
            aiSlider.value = GamePlayManager.AiPower;

            globalSpeedMultiplier.value = GamePlayManager.GlobalSpeedMultiplier;
            
            defaultAiMistakeRate.text = AIController.DefaultAiMistakeRate.ToString();
            minAiMistakeRate.text = AIController.MinAiMistakeRate.ToString();
            mathPowerofAIpower.text = FirebaseController.MathpowerOfAiPower.ToString();
            isFormerAi.isOn = FirebaseController.UseFormerAiSystem;
        }

        void Start()
        {
            // Only the first selected target in this fixed order gets the color; if no target
            // toggle is on, the picked color is discarded.
            colorPicker.onValueChanged.AddListener((color) =>
            {
                if (skyBoxTop.isOn)
                {
                    ThemeManager.Instance.UpdateSkyBoxTopColor(color);
                }
                else if (skyBoxMid.isOn)
                {
                    ThemeManager.Instance.UpdateSkyBoxMidColor(color);
                }
                else if (skyBoxBottom.isOn)
                {
                    ThemeManager.Instance.UpdateSkyBoxBottompColor(color);
                }
                else if (cloudTop.isOn)
                {
                    ThemeManager.Instance.UpdateCloudTopColor(color);
                }
                else if (waterFar.isOn)
                {
                    ThemeManager.Instance.UpdateWaterFarColor(color);
                }
                else if (waterMain.isOn)
                {
                    ThemeManager.Instance.UpdateWaterMainColor(color);
                }

            });

            // Turning a target on loads that target's current material color into the picker, so
            // editing starts from the existing color; turning it off does nothing.
            skyBoxTop.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    colorPicker.CurrentColor = ThemeManager.Instance.skyBoxMaterial.GetColor("_SkyColor");
                }
            });

            skyBoxMid.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    colorPicker.CurrentColor = ThemeManager.Instance.skyBoxMaterial.GetColor("_EquatorColor");
                }
            });

            skyBoxBottom.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    colorPicker.CurrentColor = ThemeManager.Instance.skyBoxMaterial.GetColor("_GroundColor");
                }
            });

            cloudTop.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    colorPicker.CurrentColor = ThemeManager.Instance.skyBoxMaterial.GetColor("_CloudsLightColor");
                }
            });

            waterFar.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    // The two water targets read from waterMaterial, while the four targets above
                    // read from skyBoxMaterial.
                    colorPicker.CurrentColor = ThemeManager.Instance.waterMaterial.GetColor("_Color");
                }
            });

            waterMain.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    colorPicker.CurrentColor = ThemeManager.Instance.waterMaterial.GetColor("_DeepColor");
                }
            });

            nextButton.onClick.AddListener(() =>
            {
                // Clamps at the last index, so with 5 levels pressing next at index 4 stays at 4
                // and shows "Level 5"; an empty list leaves the index at -1.
                currentSelectedLevel++;
                if (currentSelectedLevel >= GameManager.Instance.allLevels.Count)
                {
                    currentSelectedLevel = GameManager.Instance.allLevels.Count - 1;
                }
                // Publishes the index so GamePlayManager can read which level this panel has
                // selected.
                GamePlayManager.Instance.currentLevelForSettingsPanel = currentSelectedLevel;
                levelText.text = "Level " + (currentSelectedLevel + 1);
            });
            
            prevButton.onClick.AddListener(() =>
            {
                // Clamps at zero, so pressing previous on the first level keeps "Level 1".
                currentSelectedLevel--;
                if (currentSelectedLevel < 0)
                {
                    currentSelectedLevel = 0;
                }
                GamePlayManager.Instance.currentLevelForSettingsPanel = currentSelectedLevel;
                levelText.text = "Level " + (currentSelectedLevel + 1);
            });

            // Shows the starting index, which Awake set to 0, as "Level 1" before any button is
            // pressed.
            levelText.text = "Level " + (currentSelectedLevel + 1);
            useCustomLevelToggle.onValueChanged.AddListener((isOn) =>
            {
                GamePlayManager.Instance.isUseCustomLevel = isOn;
            });
            
            isFormerAi.onValueChanged.AddListener((val) =>
            {
                FirebaseController.UseFormerAiSystem = val;
            });
            defaultAiMistakeRate.onValueChanged.AddListener((val) =>
            {
                // float.TryParse uses the current culture, and text that fails to parse, such as a
                // lone "-", leaves the previous rate unchanged.
                if (float.TryParse(val, out var value))
                {
                    AIController.DefaultAiMistakeRate = value;
                }
            });
            minAiMistakeRate.onValueChanged.AddListener((val) =>
            {
                if (float.TryParse(val, out var value))
                {
                    AIController.MinAiMistakeRate = value;
                }
            });
            // Uses the same parse-or-keep rule as the mistake rate fields, writing into
            // FirebaseController's exponent setting.
            mathPowerofAIpower.onValueChanged.AddListener((val) =>
            {
                if (float.TryParse(val, out var value))
                {
                    FirebaseController.MathpowerOfAiPower = value;
                }
            });
        }
    }
}
