/*
 * Plays the logo video with the cursor hidden, then loads the starting scene and shows the cursor
 * again. Submit, cancel or a left click skips only after the video passes framesToWait and only
 * when the intro has been seen before; a skip fades the screen to black and the audio to silence
 * over two seconds, then waits half a second. The loading flag ensures the load starts only once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;

public class LogosIntro : MonoBehaviour
{
	[SerializeField] private DryLoading loader;
	[SerializeField] private VideoPlayer player;
	[SerializeField] private CanvasGroup blackScreenGroup;
	[SerializeField] private CanvasGroup skipGroup;
	private AudioSource source;

	[SerializeField] private long framesToWait = 180;

	private bool loading = false;

	void Start()
	{
		source = GetComponent<AudioSource>();

		player.loopPointReached += OnVideoFinished;
		player.Play();

		DryStatic.Instance.Cursor.gameObject.SetActive(false);
	}

	void OnVideoFinished(VideoPlayer source)
	{
		if (!loading)
		{
			loading = true;

			DryData.Instance.IntroSeen = true;

			loader.StartCoroutine(loader.LoadStartingScene(null, null));
			DryStatic.Instance.Cursor.gameObject.SetActive(true);
		}
	}

	void Update()
	{
		StandaloneInputModule module = EventSystem.current.GetComponent<StandaloneInputModule>();

		if (Input.GetButtonDown(module.submitButton) || Input.GetButtonDown(module.cancelButton) || Input.GetMouseButtonDown(0))
			TryToSkip();
	}

	public void TryToSkip()
	{
		// With the default of 180, frame 181 is the first that allows a skip; first-time viewers
		// must reach the end, which sets IntroSeen.
		if (player.frame > framesToWait && !loading && DryData.Instance.IntroSeen)
		{
			loading = true;

			Sequence sequence = DOTween.Sequence();
			sequence.Insert(0, blackScreenGroup.DOFade(1, 2));
			sequence.Insert(0, source.DOFade(0, 2));
			sequence.AppendInterval(0.5f);
			sequence.AppendCallback(() =>
			{
				loader.StartCoroutine(loader.LoadStartingScene(null, null));
				DryStatic.Instance.Cursor.gameObject.SetActive(true);
			});

			sequence.Play();
		}
	}
}
