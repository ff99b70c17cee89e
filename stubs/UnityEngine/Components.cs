// Stand-in for the Unity engine (UnityEngine): Canvas, CanvasGroup, AudioSource, ParticleSystem
// with the modules the game touches, Collider (box and trigger) and Rigidbody, as plain holders of
// their settings.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    /// <summary>Plays nothing: holds the clip and settings, and counts playing time with Time.</summary>
    public sealed class AudioSource : Behaviour
    {
        float m_StartedAt = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying
        {
            get
            {
                if (m_StartedAt < 0f || !isActiveAndEnabled) return false;
                if (loop || clip == null) return clip != null;
                return Time.unscaledTime - m_StartedAt < clip.length;
            }
        }
        public void Play() { m_StartedAt = Time.unscaledTime; }
        public void Stop() { m_StartedAt = -1f; }
        public void Pause() { m_StartedAt = -1f; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    /// <summary>Emits nothing headless; holds the module settings and whether it was told to play.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        public enum ParticleSystemCurveMode { Constant = 0, Curve = 1 }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant, curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; curveMultiplier = 1f; curve = null; }

            public float Evaluate(float time)
            {
                if (mode == ParticleSystemCurveMode.Constant) return constant;
                return curve == null ? 0f : curve.Evaluate(time) * curveMultiplier;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        sealed class Settings
        {
            public int maxParticles = 1000;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = new MinMaxCurve(10f);
        }

        readonly Settings m_Settings = new Settings();

        public struct MainModule
        {
            readonly Settings s;
            internal MainModule(ParticleSystem p) { s = p.m_Settings; }
            public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly Settings s;
            internal EmissionModule(ParticleSystem p) { s = p.m_Settings; }
            public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>A trigger takes no hits but tells the objects entering and leaving it (Engine's trigger contacts).</summary>
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>The rigidbody it moves with: its object's or a parent's.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    /// <summary>A box collider: its box (center and size in its object's space); its bounds, the world box around its corners.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var box = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                    box.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((corner & 1) * 2 - 1, (corner & 2) - 1, (corner & 4) / 2 - 1))));
                return box;
            }
        }
    }

    /// <summary>A body the physics moves (or, kinematic, its object's transform does): its colliders' contacts with triggers are told.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }
}
