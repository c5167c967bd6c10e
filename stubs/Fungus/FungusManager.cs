// Stand-in for Fungus's FungusManager singleton and its MusicManager: made on first use on a GameObject
// kept across scene loads; the music manager plays one-shot sounds on an AudioSource.
using UnityEngine;

namespace Fungus
{
    public sealed class FungusManager : MonoBehaviour
    {
        static FungusManager instance;

        static FungusManager()
        {
            Engine.Resetting += () => instance = null;
        }

        public MusicManager MusicManager { get; private set; }

        public static FungusManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("FungusManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<FungusManager>();
                    instance.MusicManager = go.AddComponent<MusicManager>();
                }
                return instance;
            }
        }
    }

    [RequireComponent(typeof(AudioSource))]
    public class MusicManager : MonoBehaviour
    {
        public virtual void PlaySound(AudioClip soundClip, float volume)
        {
            GetComponent<AudioSource>().PlayOneShot(soundClip, volume);
        }
    }
}
