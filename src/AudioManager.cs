using UnityEngine;

public class AudioManager : MonoBehaviour {
	public AudioSource Play (AudioClip clip, Transform emitter) {
		// Defaults to full volume and normal pitch; the sound follows the emitter because it is
		// parented to it.
		return this.Play (clip, emitter, 1.0f, 1.0f);
	}

	// Play at predefined volume
	public AudioSource Play (AudioClip clip, Transform emitter, float volume) {
		// Pitch stays at 1, so the clip plays at normal speed and lasts exactly clip.length
		// seconds.
		return this.Play (clip, emitter, volume, 1.0f);
	}

	// Just so you know you can do this much too
	public AudioSource Play (AudioClip clip, Transform emitter, float volume, float pitch) {
		// Create 
		GameObject audioPlayer = new GameObject("Audio: " + clip.name);
		
		// Move it to the emitter object.
		audioPlayer.transform.position = emitter.position;
		
		// Make it a chld of the emitter object.
		audioPlayer.transform.parent = emitter;
		
		// Create and audio source and set the clip.
		AudioSource audioSource = audioPlayer.AddComponent <AudioSource>();
		// A null clip fails on clip.name before this point, so clip is never null here.
		audioSource.clip = clip;
		
		// Set the volume/pitch
		audioSource.volume = volume;
		// The lifetime below divides clip.length by the pitch, the speed the clip plays at.
		audioSource.pitch = pitch;
		
		//play the sound
		audioSource.Play();
		
		//kill the sound after playing
		Destroy (audioPlayer, clip.length / Mathf.Abs(pitch));
		
		// The returned source is destroyed with its object when the clip ends, so callers must not
		// keep using it past that time.
		return audioSource;
	}

	//Different options for playing sound clips
	//Play sound at point in worldspace
	public AudioSource Play(AudioClip clip, Vector3 point) {
		// Defaults to full volume and normal pitch; the sound stays at this world position.
		return this.Play (clip, point, 1.0f, 1.0f);
	}

	// Play at predefined volume
	public AudioSource Play(AudioClip clip, Vector3 point, float volume) {
		return this.Play (clip, point, volume, 1.0f);
	}

	// Just so you know you can do this much too
	public AudioSource Play(AudioClip clip, Vector3 point, float volume, float pitch) {
		// Create 
		GameObject audioPlayer = new GameObject("Audio: " + clip.name);
		
		// Move it to the point.
		audioPlayer.transform.position = point;
		
		// Create and audio source and set the clip.
		AudioSource audioSource = audioPlayer.AddComponent <AudioSource>();
		// Not parented, so the sound still plays if the object it came from is destroyed.
		audioSource.clip = clip;
		
		// Set the volume/pitch
		audioSource.volume = volume;
		audioSource.pitch = pitch;
		
		//play the sound
		audioSource.Play();
		
		//kill the sound after playing
		Destroy (audioPlayer, clip.length / Mathf.Abs(pitch));
		
		// Valid only until the timed Destroy above runs.
		return audioSource;
	}

}
