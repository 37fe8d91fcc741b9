// Stand-in for UnityEngine's assets and built-in components, without rendering, physics or animation
// clips: Camera, Material, Texture, Sprite, TextAsset, renderers, ParticleSystem, Animator, Rigidbody,
// CanvasGroup, the inspector attributes, and PlayerPrefs kept in the JSON file that PLAYERPREFS_FILE names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Texture mainTexture;

        public Color GetColor(string propertyName)
        {
            return _colors.TryGetValue(propertyName, out var value) ? value : Color.black;
        }

        public void SetColor(string propertyName, Color value)
        {
            _colors[propertyName] = value;
        }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
        public Vector2 size = new Vector2(100, 100);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// This is a plain field shared by every renderer that is given the material, unlike
        /// Unity's material property, which hands each renderer its own copy on first access.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public struct AnimatorStateInfo
    {
        public bool IsTag(string tag)
        {
            // This stub always returns false, whatever the tag, whereas Unity answers from the tag
            // of the current state.
            return false;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();

        /// <summary>
        /// It is never set, so it is always zero here, whereas Unity reports the root motion of the
        /// last evaluated frame.
        /// </summary>
        public Vector3 deltaPosition { get; }

        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetTrigger(string name) => _parameters[name] = true;
        public void SetLayerWeight(int layerIndex, float weight) => _layerWeights[layerIndex] = weight;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }

    public class Rigidbody : Component
    {
        public Vector3 position
        {
            get => transform.position;
            // This stub moves the transform at once, whereas Unity applies a Rigidbody position
            // after the next physics step.
            set => transform.position = value;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class PropertyAttribute : Attribute
    {
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The bounds are dropped here, whereas Unity keeps them in the attribute's min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    public static class PlayerPrefs
    {
        private static string _path;
        private static Dictionary<string, string> _values;

        private static Dictionary<string, string> Values
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
                if (path != _path)
                {
                    _path = path;
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        private static T Get<T>(string key, char kind, T defaultValue, Func<string, T> parse)
        {
            return Values.TryGetValue(key, out var value) && value[0] == kind ? parse(value.Substring(2)) : defaultValue;
        }

        private static void Set(string key, char kind, string value)
        {
            Values[key] = kind + ":" + value;
            // Every Set rewrites the whole file at once, whereas Unity holds changes in memory
            // until PlayerPrefs.Save or a normal quit.
            File.WriteAllText(_path, JsonSerializer.Serialize(_values));
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i', defaultValue, int.Parse);

        public static string GetString(string key, string defaultValue = "") => Get(key, 's', defaultValue, text => text);
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value);
    }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
