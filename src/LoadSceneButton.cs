/*
 * On click, starts loading the configured scene and, in a coroutine on the loader, fades music out
 * over two seconds before stopping it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadSceneButton : MonoBehaviour
{
	[SerializeField] private int scene = 0;

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(
			() =>
			{
				DryLoading.Instance.StartCoroutine(this.musicFadeOut());
				DryLoading.Instance.LoadScene(scene);
			});
	}

	private IEnumerator musicFadeOut()
	{
		DryAudio.Instance.SetVolume(0, 2);
		yield return new WaitForSeconds(2);
		DryAudio.Instance.Stop(false);
	}
}
