/*
 * Run splits a line into a verb and up to two arguments. It then either advances the engine by
 * some seconds or acts on one object found by name among what is on screen. Screen walks every
 * root through OnScreen, so tap, set and show share one pruned, depth-first list; Touch takes the
 * first name match from it, and Show passes each entry to Describe. Misses are reported on the
 * writer and exceptions in tap and set callbacks are logged, but a config value that cannot be
 * converted throws out of Run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GameUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's side of the engine: typed commands run frames, hold the screen, touch what is on
/// screen, and show it.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Also printed for tap, set or config given too few words, because their when guards then fall
    /// through to default.
    /// </summary>
    public const string Help = "wait S | hold S | tap NAME | set NAME VALUE | config NAME VALUE | show | quit";

    public static void Run(string line, TextWriter output)
    {
        // At most three parts, so a set value may hold spaces; doubled spaces give an empty part.
        var words = line.Trim().Split(' ', 3);
        // Used only by wait and hold; a missing or unreadable number means 1 second, so "wait x"
        // runs 1 second and "wait 0.5" half a second.
        var seconds = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
            ? value
            : 1;
        switch (words[0])
        {
            case "":
                break;
            case "wait":
                Engine.Run(seconds);
                break;
            case "hold":
                Input.ScreenHeld = true;
                Engine.Run(seconds);
                Input.ScreenHeld = false;
                break;
            case "tap" when words.Length > 1:
                Touch(words[1], output, target =>
                {
                    // Only handlers on the target object itself, not on its parents, are called,
                    // and they share one empty event; every pointer-down runs before any click.
                    var eventData = new PointerEventData();
                    foreach (var handler in target.gameObject.GetComponents<IPointerDownHandler>())
                        handler.OnPointerDown(eventData);
                    foreach (var handler in target.gameObject.GetComponents<IPointerClickHandler>())
                        handler.OnPointerClick(eventData);
                });
                break;
            case "set" when words.Length > 1:
                Touch(words[1], output, target => Set(target, words.Length > 2 ? words[2] : ""));
                break;
            case "config" when words.Length > 2:
                // Needs the exact name of a public field; because SetValue gets a null target, the
                // field must be static, and the text is converted to the field's type with the
                // invariant culture.
                var field = typeof(FirebaseController).GetField(words[1]);
                if (field is null)
                    output.WriteLine("no config " + words[1]);
                else
                    field.SetValue(null, Convert.ChangeType(words[2], field.FieldType, CultureInfo.InvariantCulture));
                break;
            case "show":
                Show(output);
                break;
            default:
                output.WriteLine(Help);
                break;
        }
    }

    /// <summary>
    /// What is on screen: active, and not under a canvas group that is hidden.
    /// </summary>
    private static IEnumerable<Transform> OnScreen(Transform transform)
    {
        var canvasGroup = transform.GetComponent<CanvasGroup>();
        // A hidden object drops its whole subtree; a canvas group with any alpha above 0 counts as
        // shown.
        if (!transform.gameObject.activeSelf || canvasGroup && canvasGroup.alpha == 0)
            yield break;
        yield return transform;
        foreach (Transform child in transform)
        {
            foreach (var descendant in OnScreen(child))
                yield return descendant;
        }
    }

    private static IEnumerable<Transform> Screen => Engine.Roots.ToList().SelectMany(root => OnScreen(root.transform));

    /// <summary>
    /// An exception in a UI callback is logged and the game goes on, as the event system does.
    /// </summary>
    private static void Touch(string name, TextWriter output, Action<Transform> touch)
    {
        // First match by exact name in hierarchy order, so a reused name such as loadingBar picks
        // whichever panel is shown.
        var target = Screen.FirstOrDefault(transform => transform.name == name);
        if (target is null)
        {
            output.WriteLine($"no {name} on screen");
            return;
        }
        try
        {
            touch(target);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    private static void Set(Transform target, string value)
    {
        if (target.GetComponent<Slider>() is { } slider)
        {
            slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        }
        else if (target.GetComponent<Toggle>() is { } toggle)
        {
            // Only the exact word on turns a toggle on; anything else, including an empty value,
            // turns it off.
            toggle.isOn = value == "on";
        }
        else if (target.GetComponent<TMP_InputField>() is { } inputField)
        {
            inputField.text = value;
            // Assigning text does not fire onEndEdit, so it is invoked here with the same value.
            inputField.onEndEdit.Invoke(value);
        }
        else if (target.GetComponent<ColorPicker>() is { } colorPicker)
        {
            // "#FF8000" gives 0xFF8000, which splits into r 255, g 128 and b 0, with alpha always
            // 255; bad hex throws into Touch's log.
            var rgb = Convert.ToInt32(value.TrimStart('#'), 16);
            colorPicker.CurrentColor = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
        }
    }

    private static void Show(TextWriter output)
    {
        foreach (var line in Screen.Select(Describe).Where(line => line is not null))
            output.WriteLine(line);
        output.WriteLine("gold: " + GameManager.Instance.GoldCount);

        var gamePlay = GamePlayManager.Instance;
        if (!gamePlay.isGameStarted)
            return;
        var actors = LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel
            ? gamePlay.bonusLevelCharactersController.allActors
            : gamePlay.GetActiveActors();
        foreach (var actor in actors)
        {
            // The first state that applies wins, so an inactive actor shows out even if it has
            // finished.
            var state = !actor.isActiveAndEnabled ? ", out" : actor.IsLevelCompleted ? ", finished" :
                actor.IsKnockedOut ? ", knocked out" : "";
            var stage = actor.CurrentStage ? actor.CurrentStage.name : "-";
            var playerName = actor.IsPlayer ? GameManager.Instance.Nickname : actor.playerData.name;
            // P0 uses the current culture here, unlike the invariant formats in Describe.
            output.WriteLine($"{actor.name} {playerName}: {stage}, {actor.GetCompletedPathRatio():P0}{state}");
        }
    }

    private static string Describe(Transform transform)
    {
        var name = transform.name;
        // The first matching component decides the line, so a panel with a canvas group always
        // prints as a [header]; returning null leaves the object out of show.
        if (transform.GetComponent<CanvasGroup>())
            return $"[{name}]";
        if (transform.GetComponent<TMP_InputField>() is { } inputField)
            return $"  {name}: \"{inputField.text}\"";
        if (transform.GetComponent<TMP_Text>() is { } text)
            return text.text.Length > 0 ? $"  {name}: {text.text}" : null;
        if (transform.GetComponent<Button>() is { } button)
            return $"  {name} (button{(button.interactable ? "" : ", can't be pressed")})";
        if (transform.GetComponent<Slider>() is { } slider)
            return $"  {name} = {slider.value.ToString("0.##", CultureInfo.InvariantCulture)}";
        if (transform.GetComponent<Toggle>() is { } toggle)
            return $"  {name}: {(toggle.isOn ? "on" : "off")}";
        if (transform.GetComponent<ColorPicker>() is { } colorPicker)
        {
            var color = (Color32)colorPicker.CurrentColor;
            return $"  {name}: #{color.r:X2}{color.g:X2}{color.b:X2}";
        }
        if (transform.GetComponent<StoreItemScript>() is { } item)
            return $"  {name} (tap{(item.lockIcon.activeSelf ? ", locked" : "")})";
        if (transform.GetComponent<EventTrigger>())
            return $"  {name} (tap)";
        if (transform.GetComponent<ProgressBarScript>() is { } progressBar)
        {
            // For example, parts filled 1, 1 and 0.5 over four empty slots print 2.5 of 4 stages.
            var filled = progressBar.filledBarParent.GetComponentsInChildren<Image>().Sum(bar => bar.fillAmount);
            return $"  {name}: {filled.ToString("0.##", CultureInfo.InvariantCulture)} of {progressBar.emptyBarParent.childCount} stages";
        }
        // Filled images under a horizontal layout are progress bar parts already summed above.
        if (transform.GetComponent<Image>() is { type: Image.Type.Filled } image && !transform.parent.GetComponent<HorizontalLayoutGroup>())
            return $"  {name}: {image.fillAmount.ToString("P0", CultureInfo.InvariantCulture)}";
        return null;
    }
}
