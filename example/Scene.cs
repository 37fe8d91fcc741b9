/*
 * Build creates the roots in a fixed order: managers, gameplay, UI, search platform, then store
 * model. It uses small helpers that each make one named subtree, from Node and Add up to Actor,
 * Stage, Hammers, ProgressBar and StoreTab. Wire depends entirely on those names: a field is
 * filled only when a node with its name exists under the script or elsewhere in the scene, so
 * renaming a node without its field leaves that field unset. Objects built inactive on purpose,
 * such as the stage prefabs, stay inactive when their roots are switched on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AI;
using DataScripts;
using Dreamteck.Splines;
using GameUI;
using TMPro;
using ToolScripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the game's one scene in code, as the engine would load it: every object is made inactive,
/// named after the field that holds it, wired, and then activated in order. Art is left blank.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        // Read from levels.txt beside the executable; a missing file throws before anything else
        // is built.
        var gameManager = Add<GameManager>("GameManager", null);
        gameManager.levelData = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "levels.txt")));
        Add<BasicCoroutineHandler>("BasicCoroutineHandler", null);
        Add<SeasonManager>("SeasonManager", null);
        BuildGamePlay();
        Add<LevelManager>("LevelManager", null);
        var theme = Add<ThemeManager>("ThemeManager", null);
        theme.skyBoxMaterial = new Material { name = "sky" };
        theme.waterMaterial = new Material { name = "water" };
        BuildUi();
        BuildSearchPlatform();
        var storeModel = Add<StoreModelScript>("storeModel", null);
        storeModel.material = new Material();
        // The store preview actor hangs under storeModel and gets the usual three models.
        Actor<ActorControllerBase>("character", storeModel.transform);

        var roots = Engine.Roots.ToList();
        // Includes inactive objects, which at this point is every object, and fills all fields
        // before any root is activated.
        foreach (var component in roots.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)))
            Wire(component);
        // Roots are activated in creation order; children set inactive during building stay
        // inactive.
        foreach (var root in roots)
            root.SetActive(true);
    }

    private static GameObject Node(string name, Transform parent, bool isUi = false)
    {
        // Anything under a RectTransform gets one too, so every node below the UI canvas has the
        // RectTransform that Graphic.rectTransform casts to.
        var gameObject = isUi || parent is RectTransform
            ? new GameObject(name, typeof(RectTransform))
            : new GameObject(name);
        // Only parentless nodes are deactivated; children keep their own active flag and appear
        // once their root is activated.
        if (parent)
            gameObject.transform.SetParent(parent, false);
        else
            gameObject.SetActive(false);
        return gameObject;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        // UIBehaviour components count as UI, so they get a RectTransform even at the root.
        return Node(name, parent, typeof(UIBehaviour).IsAssignableFrom(typeof(T))).AddComponent<T>();
    }

    private static void Children<T>(Transform parent, params string[] names) where T : Component
    {
        foreach (var name in names)
            Add<T>(name, parent);
    }

    private static T Panel<T>(string name, Transform parent) where T : Component
    {
        var panel = Add<T>(name, parent);
        // The canvas group lets OnScreen hide the panel by alpha and makes Describe print it as a
        // header.
        panel.gameObject.AddComponent<CanvasGroup>();
        return panel;
    }

    private static Slider Slider(string name, Transform parent, float min, float max, float value, bool wholeNumbers = true)
    {
        var slider = Add<Slider>(name, parent);
        // Bounds and wholeNumbers must be set before value, because the setter clamps with the
        // current bounds. If stageSlider's -1 were set first, it would clamp to 0 on the default 0
        // to 1 range and stay at 0.
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = wholeNumbers;
        slider.value = value;
        return slider;
    }

    /// <summary>
    /// Fills each empty public reference of a game script from the object named after the field, looked
    /// for under the script first, then in the whole scene; a list takes that object's children.
    /// </summary>
    private static void Wire(MonoBehaviour component)
    {
        if (component.GetType().Assembly != typeof(GameManager).Assembly)
            return;
        foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var value = field.GetValue(component);
            // A field that already holds an object testing true, or a non-empty list, is kept, so
            // values set while building, like characters or typeDatas, are never overwritten.
            if (value is Object obj && obj || value is IList { Count: > 0 })
                continue;
            // The search under the script comes first, so a reused name such as earnedGoldText
            // resolves to the copy in the script's own panel; roots must match the name exactly,
            // while descendants match case-insensitively.
            var found = Find(component.transform, field.Name) ?? Engine.Roots
                .Select(root => root.name == field.Name ? root.transform : Find(root.transform, field.Name))
                .FirstOrDefault(match => match is not null);
            if (found is null)
                continue;
            var type = field.FieldType;
            // Arrays are not generic types, so only generic lists are filled, with one entry per
            // direct child of the match; a child without the component adds null.
            if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (Transform child in found)
                    list.Add(Part(child, type.GetGenericArguments()[0]));
                field.SetValue(component, list);
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                // Gets the GameObject itself or that component on it; a match that lacks the
                // component sets the field to null.
                field.SetValue(component, Part(found, type));
            }
        }
    }

    private static object Part(Transform transform, Type type)
    {
        return type == typeof(GameObject) ? transform.gameObject : transform.gameObject.GetComponent(type);
    }

    private static Transform Find(Transform parent, string name)
    {
        // Depth-first: each child and its whole subtree are searched before the next sibling, and
        // the parent's own name is never compared.
        foreach (Transform child in parent)
        {
            var found = string.Equals(child.name, name, StringComparison.OrdinalIgnoreCase) ? child : Find(child, name);
            if (found is not null)
                return found;
        }
        return null;
    }

    private static T Actor<T>(string name, Transform parent) where T : ActorControllerBase
    {
        var actor = Add<T>(name, parent);
        // One Rigidbody is shared by the ladder animators of all three models.
        var rigidbody = actor.gameObject.AddComponent<Rigidbody>();
        var characters = Node("characters", actor.transform).transform;
        // Replaced by exactly three models with ids 0 to 2, each with its own animator and
        // material.
        actor.characters = new List<CharacterBase>();
        for (var id = 0; id < 3; id++)
        {
            var character = Add<CharacterBase>("model" + id, characters);
            character.characterId = id;
            var ladder = character.gameObject.AddComponent<LadderAnim>();
            ladder.anim = character.gameObject.AddComponent<Animator>();
            ladder.rigid = rigidbody;
            character.animController = ladder;
            Add<SkinnedMeshRenderer>("meshRenderer", character.transform).material = new Material();
            actor.characters.Add(character);
        }
        return actor;
    }

    private static void BuildGamePlay()
    {
        var gamePlay = Add<GamePlayManager>("GamePlayManager", null).transform;
        var actors = Node("actors", gamePlay).transform;
        // Speeds are 5 for the player and 3.9 + 0.3 i for the bots, which gives 4.2, 4.5 and 4.8.
        Actor<PlayerController>("player", actors).speed = 5;
        for (var i = 1; i <= 3; i++)
            Actor<AIController>("bot" + i, actors).speed = 3.9f + 0.3f * i;
        // The game camera rig hangs under the first child of actors, which is the player.
        var gameCamera = Add<Camera>("gameCamera", Node("gameCameraRig", actors.GetChild(0)).transform);
        gameCamera.gameObject.AddComponent<Shake>();
        Add<Camera>("bonusLevelCamera", Node("bonusCameraRig", gamePlay).transform);

        var bonus = Add<BonusLevelCharactersController>("bonusLevelCharactersController", gamePlay);
        // Inactive itself, so it stays off when the gameplay root is activated.
        bonus.gameObject.SetActive(false);
        var bonusActors = Node("allActors", bonus.transform).transform;
        for (var i = 0; i < 4; i++)
        {
            // Lanes -1.5, -0.5, 0.5 and 1.5 centre the four bonus characters; their speeds run
            // from 4.2 to 4.8 in steps of 0.2.
            var lane = i - 1.5f;
            var bonusCharacter = Actor<ActorControllerBase>("bonusCharacter" + (i + 1), bonusActors);
            bonusCharacter.speed = 4.2f + 0.2f * i;
            bonusCharacter.characters.ForEach(character => character.PositionOffset = lane);
        }
        Node("waterGameObject", gamePlay).AddComponent<LPWWaterChunk>();

        var prefabs = Node("prefabs", gamePlay);
        // Stage templates sit under an inactive node, so they stay off after Build.
        prefabs.SetActive(false);
        BuildStages(prefabs.transform);
    }

    private static void BuildStages(Transform prefabs)
    {
        Stage("startStage", prefabs, 0, Vector3.zero, Vector3.forward * 6);
        EndParticle(Stage("finishStage", prefabs, 99, Vector3.zero, Vector3.forward * 6));
        EndParticle(Stage("bonusFinalStage", prefabs, 299, Vector3.zero, Vector3.forward * 6));

        var stages = Node("stages", prefabs).transform;
        Stage("straightStage", stages, 3, Vector3.zero, Vector3.forward * 12);
        // Climbs 5 up between its second and third points; segment lengths of 2, √26 and 2 add up
        // to about 9.1.
        Stage("ladderStage", stages, 5, Vector3.zero, new Vector3(0, 0, 2), new Vector3(0, 5, 3), new Vector3(0, 5, 5))
            .ladderStage = true;
        var turning = Stage("turningStage", stages, 7, Vector3.zero, new Vector3(0, -1, 4), new Vector3(2, -2, 7),
            new Vector3(6, -3, 8));
        turning.cameraFollowRotation = true;
        // Placed on the turning stage's third point and turned 60° about y, holding rock1 and
        // rock2 as obstacles.
        var checkPoint = Add<ObstacleTransparencyCheckPoint>("checkPoint", turning.transform);
        checkPoint.transform.localPosition = new Vector3(2, -2, 7);
        checkPoint.transform.localRotation = Quaternion.Euler(0, 60, 0);
        Children<MeshRenderer>(Node("obstacles", checkPoint.transform).transform, "rock1", "rock2");
        // Hammers stand at 5 and 10 along the stage, each with a matching wave and crack sprite.
        Hammers(Stage("hammerStage", stages, 12, Vector3.zero, Vector3.forward * 14), 5, 10);

        Stage("funStage", Node("funStages", prefabs).transform, 100, Vector3.zero, new Vector3(1, 0, 3),
            new Vector3(-1, 0, 6), new Vector3(0, 0, 9));
        var bonusStages = Node("bonusStages", prefabs).transform;
        Hammers(Stage("bonusHammerStage", bonusStages, 200, Vector3.zero, Vector3.forward * 12), 4, 8);
        Hammers(Stage("bonusDoubleHammerStage", bonusStages, 201, Vector3.zero, Vector3.forward * 14), 3, 7, 11);
    }

    private static StageScript Stage(string name, Transform parent, int stageId, params Vector3[] points)
    {
        var stage = Add<StageScript>(name, parent);
        stage.gameObject.AddComponent<SplineComputer>().points = points;
        stage.stageId = stageId;
        // Every stage gets the same camera offset: 4 up and 6 back, tilted 25° down.
        stage.cameraData.positionOffset = new Vector3(0, 4, -6);
        stage.cameraData.rotationOffset = Quaternion.Euler(25, 0, 0);
        return stage;
    }

    private static void EndParticle(StageScript stage)
    {
        stage.gameObject.AddComponent<LevelEndParticleScript>();
        Add<ParticleSystem>("particleObject", stage.transform);
    }

    private static void Hammers(StageScript stage, params float[] distances)
    {
        stage.gameObject.AddComponent<AnimationScript>();
        stage.gameObject.AddComponent<HammerEffectScript>();
        var hammers = Node("hammers", stage.transform).transform;
        var waves = Node("waveSprites", stage.transform).transform;
        var cracks = Node("crackSprites", stage.transform).transform;
        for (var i = 0; i < distances.Length; i++)
        {
            // Names are 1-based, so hammer2, wave2 and crack2 belong to the second distance.
            Node("hammer" + (i + 1), hammers).transform.localPosition = new Vector3(0, 1, distances[i]);
            Add<SpriteRenderer>("wave" + (i + 1), waves);
            Add<SpriteRenderer>("crack" + (i + 1), cracks);
        }
    }

    private static void BuildUi()
    {
        // Made as a UI node so that all descendants get RectTransforms; the scale shrinks canvas
        // units to a hundredth.
        var canvas = Node("UI", null, true).transform;
        canvas.localScale = Vector3.one * 0.01f;
        var manager = Add<UiManager>("UiManager", canvas).transform;
        Add<Camera>("uiCamera", manager);
        // Built inactive, so it stays hidden after activation.
        Node("rateUsPanel", manager).SetActive(false);

        var mainMenu = Panel<MainMenuUi>("mainMenuUi", manager).transform;
        Add<TextMeshProUGUI>("goldText", mainMenu);
        var mainPanel = Node("mainPanel", mainMenu);
        // mainPanel has no script, so its canvas group is added directly rather than through
        // Panel.
        mainPanel.AddComponent<CanvasGroup>();
        Add<EventTrigger>("tapToStartTrigger", mainPanel.transform);
        Add<TMP_InputField>("nickNameInputField", mainPanel.transform);
        Children<Button>(mainPanel.transform, "openStoreButton", "openSettingsPanel");
        ProgressBar(mainPanel.transform);
        Add<TextMeshProUGUI>("bonusLevelTitle", mainPanel.transform).text = "BONUS";

        var searching = Panel<SearchingUi>("searchingUi", manager).transform;
        Children<TextMeshProUGUI>(searching, "searchingText", "tipText");
        // Left as a simple image, so Describe never prints this bar, while bonusLoadingUi's filled
        // bar shows as a percent.
        Add<Image>("loadingBar", searching).rectTransform.sizeDelta = new Vector2(500, 30);

        Add<Image>("loadingBar", Panel<BonusLoadingUi>("bonusLoadingUi", manager).transform).type = Image.Type.Filled;

        var gamePlay = Panel<GamePlayUi>("gamePlayUi", manager).transform;
        Add<TextMeshProUGUI>("countDownText", gamePlay);
        var leaderBar = Add<LeaderBarManager>("leaderBar", gamePlay).transform;
        Children<Slider>(leaderBar, "playerSlider", "aiSlider1", "aiSlider2");
        Children<Image>(leaderBar, "playerFaceImage", "aiFaceImage1", "aiFaceImage2");

        var completed = Panel<LevelCompletedUi>("levelCompletedUi", manager).transform;
        ProgressBar(completed);
        Node("triangle", completed);
        Children<Button>(completed, "tryAgainButton", "tryAgainWithVideoButton", "nextLevelButton", "exitButton",
            "completeSeasonButton");
        var rows = Node("rows", Add<LeaderboardPanel>("leaderboardPanel", completed).transform).transform;
        Children<TextMeshProUGUI>(rows, "row1", "row2", "row3", "row4");
        Add<TextMeshProUGUI>("earnedGoldText", Node("earnedGoldPanel", completed).transform);

        var bonusFinish = Panel<BonusFinishUi>("bonusCompletedUi", manager).transform;
        Children<TextMeshProUGUI>(bonusFinish, "completedCountText", "earnedGoldText");
        Add<Button>("continueButton", bonusFinish);

        var settings = Panel<SettingsPanel>("settingsPanel", manager).transform;
        Children<Button>(settings, "closeSettingsPanel", "closeSettings2Panel", "createLevelButton", "prevButton",
            "nextButton");
        // Ranges are: speed 0.5 to 3 in fractions, stage -1 to 5, opponents -1 to 3, and AI power
        // 1 to FirebaseController.MaxAiPower; all but speed are whole numbers.
        Slider("globalSpeedMultiplier", settings, 0.5f, 3, 1, false);
        Slider("stageSlider", settings, -1, 5, -1);
        Slider("opponentCountSlider", settings, -1, 3, -1);
        Slider("aiSlider", settings, 1, FirebaseController.MaxAiPower, 1);
        Children<TextMeshProUGUI>(settings, "globalSpeedMultiplierValue", "stageValue", "opponentCountText", "levelText",
            "aiInfo");
        Add<ColorPicker>("colorPicker", settings);
        Children<Toggle>(settings, "skyBoxTop", "skyBoxMid", "skyBoxBottom", "cloudTop", "waterFar", "waterMain",
            "useCustomLevelToggle", "isFormerAi");
        Children<TMP_InputField>(settings, "levelDataInputField", "defaultAiMistakeRate", "minAiMistakeRate",
            "mathPowerofAIpower");

        // The store and the loading panel hang from the canvas, not from UiManager.
        BuildStore(canvas);

        var loading = Panel<LoadingPanel>("loadingPanel", canvas).transform;
        Add<Image>("bgColor", loading);
        Add<TextMeshProUGUI>("loadingText", loading);
        Add<Image>("loadingBarImage", loading).type = Image.Type.Filled;
    }

    private static void ProgressBar(Transform parent)
    {
        var bar = Add<ProgressBarScript>("progressBarScript", parent);
        bar.progressBarPartSprite = new Sprite { size = new Vector2(100, 40) };
        bar.fillBarAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        Add<Image>("progressBarBg", bar.transform).rectTransform.sizeDelta = new Vector2(600, 40);
        foreach (var row in new[] { "emptyBarParent", "filledBarParent" })
            Add<HorizontalLayoutGroup>(row, bar.transform).GetComponent<RectTransform>().sizeDelta = new Vector2(600, 40);
        Children<TextMeshProUGUI>(bar.transform, "currentLevelText", "nextLevelText");
    }

    private static void BuildStore(Transform canvas)
    {
        var store = Panel<StoreManager>("storeManager", canvas);
        store.selectedTabColor = Color.white;
        store.unselectedTabColor = new Color(0.6f, 0.6f, 0.6f);
        store.selectedTabSize = new Vector2(200, 80);
        store.unselectedTabSize = new Vector2(180, 70);
        Children<Button>(store.transform, "closeStoreButton", "buyButton", "coinRewardButton");
        // Transform.Find looks only at direct children, so buyButton must already exist from the
        // line above.
        Add<TextMeshProUGUI>("buyButtonPriceText", store.transform.Find("buyButton"));
        // Set here with three tabs, so Wire leaves this list alone.
        store.typeDatas = new List<ItemTypeData>
        {
            StoreTab(store.transform, StoreItemType.Shirt, "shirt", 0, 50, 200),
            StoreTab(store.transform, StoreItemType.Animation, "dance", 0, 100, 300),
            StoreTab(store.transform, StoreItemType.Character, "character", 0, 150, 500)
        };
    }

    private static ItemTypeData StoreTab(Transform store, StoreItemType type, string name, params int[] prices)
    {
        var tab = Add<Button>(name + "Tab", store);
        tab.gameObject.AddComponent<Image>();
        var container = Node(name + "Container", store);
        var content = Node("content", container.transform).transform;
        for (var id = 0; id < prices.Length; id++)
        {
            var item = Add<StoreItemScript>(name + "Item" + id, content);
            item.itemId = id;
            item.itemType = type;
            item.price = prices[id];
            // Item 0 is the default and costs 0 in every tab; shirt colours run red, green, blue
            // by id.
            item.defaultItem = id == 0;
            item.shirtTexture = new Texture { name = item.name };
            item.shirtColor = new Color(id == 0 ? 1 : 0, id == 1 ? 1 : 0, id == 2 ? 1 : 0);
            item.animationClipId = id;
            item.characterPrefabId = id;
            Children<Image>(item.transform, "background", "itemTexture");
            Add<TextMeshProUGUI>("UseText", item.transform);
            Add<TextMeshProUGUI>("PriceText", Node("PricePanel", item.transform).transform);
            Node("lockedPanel", item.transform);
            // Describe reads lockIcon's active flag to mark an item as locked.
            Node("lockIcon", item.transform);
        }
        return new ItemTypeData { type = type, tab = tab, itemContainer = container };
    }

    private static void BuildSearchPlatform()
    {
        var platform = Node("searchPlatform", null).transform;
        var players = Node("players", platform).transform;
        var platforms = Node("playerPlatforms", platform).transform;
        for (var i = 1; i <= 4; i++)
        {
            // Four slots, each with a name label and a preview actor, plus platform1 to platform4
            // under a separate node.
            var slot = Add<SearchingPlayer>("slot" + i, players).transform;
            Add<TextMeshPro>("playerName", slot);
            Actor<ActorControllerBase>("actor", slot);
            Node("platform" + i, platforms);
        }
    }
}
