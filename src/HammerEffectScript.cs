/*
 * Plays the hammer-impact visuals. AnimationScript step callbacks start a per-index wave or crack
 * animation by setting its progress to 0. Update then advances each running progress toward 1,
 * scaling and fading the wave sprites and fading the crack sprites. A progress below 0 (idle) or
 * at 1 (done) is skipped. A hit also shakes the camera when the hammer's stage is the player's
 * current stage.
 */
using System;
using System.Collections.Generic;
using ToolScripts;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// handle hammer object's sprites.
/// </summary>
public class HammerEffectScript : MonoBehaviour
{
    public List<SpriteRenderer> waveSprites;
    public List<SpriteRenderer> crackSprites;

    private readonly List<float> _waveSpritesAnimSteps = new List<float>();
    private readonly List<float> _crackSpritesAnimSteps = new List<float>();
    
    private float _defaultScale;
    private float _destScale;
    private AnimationScript _animationScript;
    private StageScript _stageScript;

    private void Awake()
    {
        _waveSpritesAnimSteps.Clear();
        // Both progress lists are sized by waveSprites.Count, so crackSprites needs at least that
        // many entries.
        for (var i = 0; i < waveSprites.Count; i++)
        {
            _waveSpritesAnimSteps.Add(-1);
            _crackSpritesAnimSteps.Add(-1);
        }

        // The first wave sprite's x scale becomes the start scale for all waves, which grow to
        // twice that size.
        _defaultScale = waveSprites[0].transform.localScale.x;
        _destScale = _defaultScale * 2;
        _animationScript = this.GetComponent<AnimationScript>();
        _stageScript = GetComponentInParent<StageScript>();

        _animationScript.OnAnimationStep(0.09f, index =>
        {
            _waveSpritesAnimSteps[index] = 0;
            
            // The camera shakes only for hammers on the stage the player is currently on.
            if(PlayerController.Instance && _stageScript == PlayerController.Instance.CurrentStage)
                GamePlayManager.Instance.ShakeCamera(0.2f, 0.1f);
        });
        
        _animationScript.OnAnimationStep(.2f, index =>
        {
            _crackSpritesAnimSteps[index] = 0;
        });
    }

    private void Update()
    {
        UpdateWaveSprites();
        UpdateCrackSprites();
    }

    private void UpdateWaveSprites()
    {
        for (var i = 0; i < waveSprites.Count; i++)
        {
            var anim = _waveSpritesAnimSteps[i];
            if(anim < 0 || anim >= 1)
                continue;

            // A wave runs for 0.5 s (rate 2 per second), scaling up while its alpha fades from 1
            // to 0.
            anim = Mathf.Clamp(anim + Time.deltaTime * 2, 0f, 1f);
            var sprite = waveSprites[i];
            sprite.transform.localScale = Vector3.one * Mathf.Lerp(_defaultScale, _destScale, anim);
            var colorValue = Color.white;
            colorValue.a = Mathf.Lerp(1, 0, anim);
            sprite.color = colorValue;
            _waveSpritesAnimSteps[i] = anim;
        }
    }

    private void UpdateCrackSprites()
    {
        for (var i = 0; i < waveSprites.Count; i++)
        {
            var anim = _crackSpritesAnimSteps[i];
            if(anim < 0 || anim >= 1)
                continue;

            // A crack runs for about 1.33 s (rate 0.75). Its alpha value starts at 2, passes 1
            // halfway through and ends at 0.
            anim = Mathf.Clamp(anim + Time.deltaTime * 0.75f, 0f, 1f);
            var sprite = crackSprites[i];
            var colorValue = Color.white;
            colorValue.a = 1+Mathf.Lerp(1,-1, anim);
            sprite.color = colorValue;
            _crackSpritesAnimSteps[i] = anim;
        }
    }
}
