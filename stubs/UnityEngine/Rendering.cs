// Stand-in for the engine's rendering, animation, particle and audio components. Nothing is drawn
// or heard: each component keeps the state the game sets and reads (colours, sprites, texts, clip
// times), and Animation advances its clips with the frames.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A named blank picture.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>A material holding named colours.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color c) ? c : Color.clear;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer
    {
        public Material material;
    }

    public class TrailRenderer : Renderer
    {
        public Gradient colorGradient;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;

        /// <summary>
        /// Plays nothing and keeps no playing state in this stub, where Unity's AudioSource.Play
        /// starts the source's clip.
        /// </summary>
        public void Play()
        {
        }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class ParticleSystem : Component
    {
        [System.NonSerialized] bool playing;
        Color startColorValue = Color.white;

        public bool isPlaying
        {
            get { return playing; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>Writes through to its particle system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Color startColor
            {
                get { return system.startColorValue; }
                set { system.startColorValue = value; }
            }
        }
    }

    public class AnimationState
    {
        public string name;
        public float time;
        public float speed = 1f;
        public float length = 1f;
        internal bool playing;
    }

    /// <summary>
    /// Clips are blank, one second long, made the first time a name is asked for; the first one is
    /// the default clip. A playing clip advances by deltaTime * speed each frame and stops when it
    /// leaves [0, length].
    /// </summary>
    public class Animation : Behaviour
    {
        [System.NonSerialized] List<AnimationState> states = new List<AnimationState>();
        static readonly List<Animation> all = new List<Animation>();

        public AnimationState this[string name]
        {
            // An unknown name makes and keeps a new blank clip here, whereas Unity's Animation
            // indexer gives null for a clip it doesn't have.
            get
            {
                AnimationState state = states.FirstOrDefault(s => s.name == name);
                if (state == null)
                {
                    state = new AnimationState { name = name };
                    states.Add(state);
                }
                return state;
            }
        }

        public bool isPlaying
        {
            get { return states.Any(s => s.playing); }
        }

        public bool Play()
        {
            return Play(states.Count > 0 ? states[0].name : "Default");
        }

        /// <summary>
        /// Always returns true, even for a name no clip had, because the indexer makes the clip;
        /// Unity's Animation.Play returns false when the clip doesn't exist.
        /// </summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            foreach (AnimationState other in states) other.playing = false;
            state.playing = true;
            return true;
        }

        internal override void OnAttached()
        {
            all.Add(this);
        }

        internal override void OnCloned()
        {
            states = new List<AnimationState>();
        }

        internal static void AdvanceAll(float deltaTime)
        {
            all.RemoveAll(a => a.destroyed);
            foreach (Animation animation in all.ToList())
            {
                if (!animation.isActiveAndEnabled) continue;
                foreach (AnimationState state in animation.states)
                {
                    if (!state.playing) continue;
                    state.time += deltaTime * state.speed;
                    if (state.time < 0 || state.time > state.length)
                    {
                        state.playing = false;
                        state.time = 0;
                    }
                }
            }
        }
    }
}
