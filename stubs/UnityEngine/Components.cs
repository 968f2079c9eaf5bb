// Stand-in for the engine's cameras, renderers, particles, audio and assets (UnityEngine). Plain:
// they hold values; nothing is drawn or heard. Resources.Load gives a blank placeholder clip of
// the name asked, as the game ships no sound files.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The camera on the object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public static Camera mainCamera { get { return main; } }
    }

    public class TrailRenderer : Component
    {
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Texture : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        /// <summary>Plays the clip once from a temporary object at position.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return new AudioClip { name = path };
        }
    }
}
