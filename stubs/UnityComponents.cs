// Stand-in for Unity's built-in components and assets (UnityEngine, UnityEngine.AI, UnityEngine.UI):
// they keep the state the scripts set and read; no sound is played, nothing is drawn or simulated,
// and a NavMeshAgent moves straight toward its destination (no navigation mesh).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Accepts any parameter name; a trigger reads back as a set bool.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public bool applyRootMotion = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool value) && value;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class SphereCollider : Collider { }

    public class Texture : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material material = new Material();
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 destination;
        bool hasDestination, stopped;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return hasDestination = true;
        }

        public void Stop() => stopped = true;
        public void Resume() => stopped = false;

        // Called by the frame loop while the agent is enabled.
        internal void Move()
        {
            if (!hasDestination || stopped)
            {
                return;
            }
            Vector3 toGo = destination - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = toGo.magnitude <= step ? destination : transform.position + toGo * (step / toGo.magnitude);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }
}
