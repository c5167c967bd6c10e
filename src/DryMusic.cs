using System.Collections.Generic;
using UnityEngine;

///	VERY SIMPLE COMPONENT USED TO DEFINE THE SET OF MUSIC FOR THIS MAP.
[ExecuteInEditMode]
public class DryMusic : MonoBehaviour {
			
	///	THE LAST ENABLED MUSIC COMPONENT.
	static DryMusic instance;

	///	THE MUSIC THIS MAP USES.
	[SerializeField] List<AudioClip> musicTracks = new List<AudioClip>();
	public List<AudioClip> MusicTracks {
		get {
			return musicTracks;
		}
	}

	///	GET THE INSTANCE OF THE MUSIC COMPONENT FOR THIS MAP.
	public static DryMusic Instance {
		get {
			return instance;
		}
	}

	private void OnEnable () {
        // Each enable overwrites the instance, so the last enabled map's music wins; disabling
        // never clears it.
        instance = this;
	}	
}
