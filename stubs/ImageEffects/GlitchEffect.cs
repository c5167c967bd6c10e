// Stand-in for the camera glitch image effect: the game only finds it on the camera and switches it on
// and off, so it is a plain component. Nothing renders.
using UnityEngine;

public class GlitchEffect : MonoBehaviour
{
}
