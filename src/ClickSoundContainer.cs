using UnityEngine;

// click sound must be instanced so that we can play the sound even if user pressed back button to a page with no sound
public class ClickSoundContainer : Singleton<ClickSoundContainer>
{
	public AudioClip ClickSound;
	
	/// <summary>
	/// PlayClipAtPoint makes its own temporary source, so no AudioSource has to live on this
	/// object.
	/// </summary>
	public void PlayClick()
	{
		AudioSource.PlayClipAtPoint(ClickSound, Vector3.zero);
	}
}
