/*
 * In Start, gives the canvas the Camera found on DryCamera.Instance.
 */
using UnityEngine;

public class DryCameraSetter : MonoBehaviour {
			
	[SerializeField] Canvas canvas;

	void Start () {
		canvas.worldCamera = DryCamera.Instance.GetComponent<Camera>();
	}
}
