using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Camera controller.
/// </summary>
public class DryCamera : MonoBehaviour {
	[SerializeField]
	private List<NotificableSequence> effects;
	[SerializeField]
	private AudioClip heartBeat;
	[SerializeField]
	private AudioClip glitchSound;
	[SerializeField]
	private GlitchImage backgroundGlitch;
	[SerializeField]
	private ScreenOverlay gamma;
	/// <summary>
	/// The instance.
	/// </summary>
	private static DryCamera instance;

	/// <summary>
	/// The heart beat sound.
	/// </summary>
	public AudioClip HeartBeat {
		get { return heartBeat; }
	}

	/// <summary>
	/// The glitch sound.
	/// </summary>
	public AudioClip GlitchSound {
		get { return glitchSound; }
	}

	/// <summary>
	/// The background glitch effect.
	/// </summary>
	public GlitchImage BackgroundGlitch {
		get { return backgroundGlitch; }
	}

	/// <summary>
	/// Gets or sets the intensity of the gamma effect.
	/// </summary>
	/// <value>The gamma.</value>
	public float Gamma {
		get { return gamma.intensity; }
		set {
			gamma.intensity = value;
			
			// Writing the setter also persists the value, so the next Start restores it; reading
			// the property does not touch PlayerPrefs.
			PlayerPrefs.SetFloat("brightness", value);
		}
	}

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static DryCamera Instance {
		get { return instance; }
	}

	/// <summary>
	/// Creates a singleton.
	/// </summary>
	void Awake () {
		if (instance == null) {
			instance = this;
		} else {
			// A second camera destroys its own game object but still runs the rest of Awake, so it
			// gets a list before it goes away.
			Destroy (gameObject);
		}

		// Instantiates the list.
		effects = new List<NotificableSequence> ();
	}

	/// <summary>
	/// Load the settings.
	/// </summary>
	void Start () {
		// The default of 1.0 applies only when no brightness has been saved yet through the Gamma
		// setter.
		gamma.intensity = PlayerPrefs.GetFloat ("brightness", 1.0f);
	}

	/// <summary>
	/// Executes the correspondent to the specified type.
	/// </summary>
	/// <returns>The execute.</returns>
	/// <param name="type">Type.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="onComplete">On complete.</param>
	public IEnumerator Execute (Type type, float duration, System.Action onComplete = null) {
		// An enum value not matched below leaves this null, and Play would then throw.
		Sequence effect = null;

		switch (type) {
		case Type.UpDown:
			effect = new UpDownEffect ().CreateEffect (gameObject, duration);
			break;
		case Type.Shake:
			effect = new ShakeEffect ().CreateEffect (gameObject, duration);
			break;
		case Type.HeartBeat:
			effect = new HeartBeatEffect ().CreateEffect (gameObject, duration);
			break;
		case Type.Glitch:
			effect = new GlitchCameraEffect ().CreateEffect (gameObject, duration);
			break;
		case Type.BlackAndWhite:
			effect = new BlackWhiteCameraEffect ().CreateEffect (gameObject, duration);
			break;
		}

		// Timed effects are not added to the effects list, so Stop does not end them; they end on
		// their own when duration is reached.
		effect.Play ();

		// The coroutine resumes only after the sequence completes or is killed, and onComplete
		// runs after that.
		yield return effect.WaitForCompletion ();

		if(onComplete != null) {
			onComplete ();
		}
	}

	/// <summary>
	/// Begins a continuous execution.
	/// </summary>
	/// <param name="type">Type.</param>
	public void Begin (Type type) {
		NotificableSequence effect = null;

		switch (type) {
		case Type.UpDown:
			effect = new UpDownEffect ().CreateContinuousEffect (gameObject);
			break;
		case Type.Shake:
			effect = new ShakeEffect ().CreateContinuousEffect (gameObject);
			break;
		case Type.HeartBeat:
			effect = new HeartBeatEffect ().CreateContinuousEffect (gameObject);
			break;
		case Type.Glitch:
			effect = new GlitchCameraEffect ().CreateContinuousEffect (gameObject);
			break;
		case Type.BlackAndWhite:
				effect = new BlackWhiteCameraEffect ().CreateContinuousEffect (gameObject);
			break;
		}

		// The effect is recorded before it plays, so a Stop in the same frame still flags it.
		effects.Add (effect);

		effect.sequence.Play ();
	}

	/// <summary>
	/// Stops all continuous effects.
	/// </summary>
	public IEnumerator Stop (System.Action onComplete = null) {
		foreach (NotificableSequence effect in effects) {
			// Continuous sequences stop only at their own end-of-loop callback, which checks this
			// flag; nothing is killed here directly.
			effect.notified = true;
		}

		// The list is copied and cleared before the waits, so effects begun while Stop is waiting
		// are kept for a later Stop and not waited on here.
		List<NotificableSequence> stoppedEffects = new List<NotificableSequence> (effects);

		effects.Clear ();

		foreach (NotificableSequence effect in stoppedEffects) {
			// Waiting on WaitForKill relies on the sequence killing itself; the empty HeartBeat
			// and Glitch continuous ones have nothing to play, so they complete and are
			// auto-killed at their first update.
			yield return effect.sequence.WaitForKill ();
		}

		if (onComplete != null) {
			onComplete ();
		}
	}

	/// <summary>
	/// Collection of camera effects.
	/// </summary>
	public interface CameraEffect {
		Sequence CreateEffect (GameObject camera, float duration);

		NotificableSequence CreateContinuousEffect (GameObject camera);
	}

	/// <summary>
	/// The different types of effect.
	/// </summary>
	public enum Type { UpDown, Shake, HeartBeat, Glitch, BlackAndWhite }

	/// <summary>
	/// Up and down effect.
	/// </summary>
	public class UpDownEffect : CameraEffect {
		/// <summary>
		/// Creates the continuous effect.
		/// </summary>
		/// <returns>The continuous effect.</returns>
		/// <param name="camera">Camera.</param>
		public NotificableSequence CreateContinuousEffect (GameObject camera) {
			Sequence move = DOTween.Sequence ();

			move.SetAutoKill (true);

			NotificableSequence notifiableSequence = new NotificableSequence (move);

			Transform cameraTransform = camera.transform;

			// One cycle is 0.7 s up 26 and back, then 0.7 s down 26 and back, each yoyo lasting
			// 1.4 s; the 2.8 s cycle ends at the starting height.
			move.Append (cameraTransform
					.DOLocalMoveY (26, 0.7f)
					.SetRelative (true)
					.SetEase (Ease.InOutSine)
					.SetLoops(2, LoopType.Yoyo));
			move.Append (cameraTransform
					.DOLocalMoveY (-26, 0.7f)
					.SetRelative (true)
					.SetEase (Ease.InOutSine)
					.SetLoops(2, LoopType.Yoyo));

			// The flag is checked only at the end of a cycle, so after Stop the camera finishes
			// the current 2.8 s swing and is killed back at its start position.
			move.AppendCallback (() => {
				if(notifiableSequence.notified) {
					move.Kill ();
				}
			});

			// With infinite loops the sequence never completes on its own; only the Kill in the
			// callback ends it.
			move.SetLoops (-1, LoopType.Restart);

			return notifiableSequence;
		}

		/// <summary>
		/// Creates the effect.
		/// </summary>
		/// <returns>The effect.</returns>
		/// <param name="camera">Camera.</param>
		/// <param name="duration">Duration.</param>
		public Sequence CreateEffect (GameObject camera, float duration) {
			Sequence move = DOTween.Sequence ();

			move.SetAutoKill (true);

			Transform cameraTransform = camera.transform;

			move.Append (cameraTransform
				.DOLocalMoveY (26, 0.7f)
				.SetRelative (true)
				.SetEase (Ease.InOutSine)
				.SetLoops(2, LoopType.Yoyo));
			move.Append (cameraTransform
				.DOLocalMoveY (-26, 0.7f)
				.SetRelative (true)
				.SetEase (Ease.InOutSine)
				.SetLoops(2, LoopType.Yoyo));

			move.AppendCallback (() => {
				// Elapsed includes the loops already played, so the effect ends at the first
				// cycle end at or past duration, back at its start position.
				if(move.Elapsed () >= duration) {
					move.Kill ();
				}
			});

			move.SetLoops (-1, LoopType.Restart);

			return move;
		}
	}

	/// <summary>
	/// Shake effect.
	/// </summary>
	public class ShakeEffect : CameraEffect {
		/// <summary>
		/// Creates the continuous effect.
		/// </summary>
		/// <returns>The continuous effect.</returns>
		/// <param name="camera">Camera.</param>
		public NotificableSequence CreateContinuousEffect (GameObject camera) {
			Sequence move = DOTween.Sequence ();

			move.SetAutoKill (true);

			NotificableSequence notifiableSequence = new NotificableSequence(move);

			Transform cameraTransform = camera.transform;

			// One cycle is 0.05 s right 24 and back, then 0.05 s left 24 and back: 0.2 s in all,
			// returning to the start.
			move.Append (cameraTransform
				.DOLocalMoveX (24, 0.05f)
				.SetRelative (true)
				.SetEase (Ease.InOutSine)
				.SetLoops(2, LoopType.Yoyo));
			move.Append (cameraTransform
				.DOLocalMoveX (-24, 0.05f)
				.SetRelative (true)
				.SetEase (Ease.InOutSine)
				.SetLoops(2, LoopType.Yoyo));

			move.AppendCallback (() => {
				if(notifiableSequence.notified) {
					move.Kill ();
				}
			});

			move.SetLoops (-1, LoopType.Restart);

			return notifiableSequence;
		}

		/// <summary>
		/// Creates the effect.
		/// </summary>
		/// <returns>The effect.</returns>
		/// <param name="camera">Camera.</param>
		/// <param name="duration">Duration.</param>
		public Sequence CreateEffect (GameObject camera, float duration) {
			Sequence move = DOTween.Sequence ();

			move.SetAutoKill (true);

			Transform cameraTransform = camera.transform;

			move.Append (cameraTransform
				.DOLocalMoveX (24, 0.05f)
				.SetRelative (true)
				.SetLoops(2, LoopType.Yoyo));
			move.Append (cameraTransform
				.DOLocalMoveX (-24, 0.05f)
				.SetRelative (true)
				.SetLoops(2, LoopType.Yoyo));

			// Elapsed includes the loops already played, so the sequence ends at the first 0.2 s
			// loop end at or past duration.
			move.AppendCallback (() => {
				if(move.Elapsed () >= duration) {
					move.Kill ();
				}
			});

			move.SetLoops (-1, LoopType.Restart);

			return move;
		}
	}

	/// <summary>
	/// Heart beat visual effect.
	/// </summary>
	public class HeartBeatEffect : CameraEffect {
		/// <summary>
		/// Creates the continuous effect.
		/// </summary>
		/// <returns>The continuous effect.</returns>
		/// <param name="camera">Camera.</param>
		public NotificableSequence CreateContinuousEffect (GameObject camera) {
			Sequence heartBeat = DOTween.Sequence ();

			heartBeat.SetAutoKill (true);

			return new NotificableSequence(heartBeat);
		}

		/// <summary>
		/// Creates the effect.
		/// </summary>
		/// <returns>The effect.</returns>
		/// <param name="camera">Camera.</param>
		/// <param name="duration">Duration.</param>
		public Sequence CreateEffect (GameObject camera, float duration) {
			Camera cameraObject = camera.GetComponent<Camera> ();

			Sequence heartBeat = DOTween.Sequence ();

			heartBeat.SetAutoKill (true);

			heartBeat.AppendCallback (() => {
				DryAudio.Instance.PlaySound(DryCamera.Instance.HeartBeat, 1);
            });
			heartBeat.AppendInterval (0.1f);
			// The target size is read when the tween is built, so every beat zooms from the same
			// size 30 units smaller and yoyos back over 0.4 s.
			heartBeat.Append (
				cameraObject
				.DOOrthoSize (cameraObject.orthographicSize - 30, 0.2f)
				.SetLoops (2, LoopType.Yoyo));
			
			heartBeat.AppendCallback (() => {
				// One loop takes 0.1 + 0.4 + 0.42 = 0.92 s and Elapsed includes the loops already
				// played, so the effect ends at the first beat whose check, 0.5 s in, is at or
				// past duration.
				if (heartBeat.Elapsed () >= duration) {
					heartBeat.Kill ();
				}
			});
			heartBeat.AppendInterval (0.42f);

			heartBeat.SetLoops (-1, LoopType.Restart);

			return heartBeat;
		}
	}

	/// <summary>
	/// Glitch effect on camera.
	/// </summary>
	public class GlitchCameraEffect : CameraEffect {
		/// <summary>
		/// Creates the continuous effect.
		/// </summary>
		/// <returns>The continuous effect.</returns>
		/// <param name="camera">Camera.</param>
		public NotificableSequence CreateContinuousEffect (GameObject camera) {
			Sequence effect = DOTween.Sequence ();

			effect.SetAutoKill (true);

			return new NotificableSequence(effect);
		}

		/// <summary>
		/// Creates the effect.
		/// </summary>
		/// <returns>The effect.</returns>
		/// <param name="camera">Camera.</param>
		/// <param name="duration">Duration.</param>
		public Sequence CreateEffect (GameObject camera, float duration) {
			Sequence effect = DOTween.Sequence ();

			effect.SetAutoKill (true);

			GlitchEffect glitch = camera.GetComponent<GlitchEffect> ();

			effect.AppendCallback (() => {
				glitch.enabled = true;
				DryAudio.Instance.PlaySound(DryCamera.Instance.GlitchSound, 1);
            });

			// The sound is replayed 0.01 s before each clip ends. With a 1.0 s clip and a duration
			// of 2.5: a step of 0.99 gives 2 replays.
			int numberOfPlays = (int)Mathf.Floor (duration / (instance.GlitchSound.length - 0.01f));

			for (int i = 0; i < numberOfPlays; i++) {
				effect.AppendInterval (instance.GlitchSound.length - 0.01f);
				effect.AppendCallback (() => {
					DryAudio.Instance.PlaySound(DryCamera.Instance.GlitchSound, 1);

                });
			}
			// The remaining fraction of a step: continuing the example, (2.5 / 0.99 % 1) * 0.99 ≈
			// 0.52 s, so the glitch stays on for about 2.5 s in total.
			effect.AppendInterval ((duration / (instance.GlitchSound.length - 0.01f) % 1) * (instance.GlitchSound.length - 0.01f));
			effect.AppendCallback (() => {
				glitch.enabled = false;
			});

			return effect;
		}
	}

	/// <summary>
	/// Effect that turns the screen to black and white.
	/// </summary>
	public class BlackWhiteCameraEffect : CameraEffect {
		/// <summary>
		/// Creates the continuous effect.
		/// </summary>
		/// <returns>The continuous effect.</returns>
		/// <param name="camera">Camera.</param>
		public NotificableSequence CreateContinuousEffect (GameObject camera) {
			Sequence effect = DOTween.Sequence ();

			effect.SetAutoKill (true);

			NotificableSequence notifiableSequence = new NotificableSequence(effect);

			BlackWhiteEffect blackWhite = camera.GetComponent<BlackWhiteEffect> ();

			effect.AppendCallback (() => {
				blackWhite.enabled = true;
				blackWhite.intensity = 1.0f;
			});

			// A near-zero interval separates the two callbacks so each loop gives the stop flag a
			// chance to be read.
			effect.AppendInterval (0.0001f);

			effect.AppendCallback (() => {
				if(notifiableSequence.notified) {
					effect.Kill ();
					// The black-and-white component is disabled only when the flag is seen.
					blackWhite.enabled = false;
				}
			});

			effect.SetLoops (-1, LoopType.Restart);

			return notifiableSequence;
		}

		/// <summary>
		/// Creates the effect.
		/// </summary>
		/// <returns>The effect.</returns>
		/// <param name="camera">Camera.</param>
		/// <param name="duration">Duration.</param>
		public Sequence CreateEffect (GameObject camera, float duration) {
			Sequence effect = DOTween.Sequence ();

			effect.SetAutoKill (true);

			return effect;
		}
	}

	/// <summary>
	/// Notifiable sequence.
	/// </summary>
	public class NotificableSequence {
		public Sequence sequence;
		public bool notified;
		public NotificableSequence (Sequence s) {
			sequence = s;
		}
	}
}
