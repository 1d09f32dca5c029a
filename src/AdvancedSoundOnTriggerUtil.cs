/*
 * Plays a random clip from randomAudioClips once the player has triggered it. In TimeBased mode it
 * plays after a random delay that starts on the first player entry; in TriggerBased mode it plays
 * on entry. FixedUpdate runs the countdowns and can then play a random follow-up clip, re-arm the
 * primary a set number of times, and let the follow-up play again after each re-arm. Both sources
 * follow the sound effects volume through an event that is subscribed in Start and removed in
 * OnDestroy.
 */
using UnityEngine;

public class AdvancedSoundOnTriggerUtil : MonoBehaviour
{
	public enum State
	{
		TimeBased, TriggerBased
	}

	public State state;

	[Header("Primary Audio")]
	public GameObject randomAudioSource;
	public AudioClip[] randomAudioClips;
	/// <summary>
	/// The delay is drawn with the float Random.Range, so with 2 and 5 the primary waits between 2
	/// and 5 seconds.
	/// </summary>
	public float minTimeBeforeAudio;
	public float maxTimeBeforeAudio;

	[Space(10)]
	[Header("Follow up Audio")]
	public bool hasFollowUp;
	public GameObject randomFollowUpAudioSource;
	public AudioClip[] followUpAudioClips;
	public float minTimeBeforeFollowUpAudio;
	public float maxTimeBeforeFollowUpAudio;
	
	[Space(10)]
	[Header("Primary Audio Reset")]
	public bool shouldPrimaryReset;
	public float timeBeforeReset;
	/// <summary>
	/// This is compared with amountOfTimesItHasReset, so a value of 2 lets the primary play up to
	/// three times in all.
	/// </summary>
	public int amountOfTimesItShouldReset;

	[Space(5)]
	[Header("Follow Up Reset")]
	public bool shouldFollowUpReset;
	public int amountOfTimesFollowUpShouldReset;

	private float timeBeforeTrigger;
	/// <summary>
	/// Set only by a player entry in TimeBased mode and never cleared, so delays picked on later
	/// resets count down without another entry.
	/// </summary>
	private bool startCountdown;
	private bool audioPlayed;

	private float timeBeforeFollowUp;
	private bool followUpPlayed;

	private int amountOfTimesItHasReset;
	private int amountOfTimesFollowUpHasReset;
	/// <summary>
	/// Decreases only while audioPlayed is true, so it measures time since the primary last played.
	/// </summary>
	private float timeLeftForReset;

	private OptionsModel options;

	private void Start()
	{
		options = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
		// The sources hold the effects volume from the start, so the clips play on them unscaled.
		OnSoundFXVolumeChanged(null);

		// pick time to wait before playing
		timeBeforeTrigger = Random.Range(minTimeBeforeAudio, maxTimeBeforeAudio);
		timeLeftForReset = timeBeforeReset;
		audioPlayed = false;
		startCountdown = false;
		followUpPlayed = false;

		EventManager.StartListening("optionsSFXVolumeChanged", OnSoundFXVolumeChanged);
	}

	private void OnDestroy()
	{
		EventManager.StopListening("optionsSFXVolumeChanged", OnSoundFXVolumeChanged);
	}

	private void OnSoundFXVolumeChanged(object[] arg0)
	{
		// randomAudioSource must carry an AudioSource, while the follow-up source may be left
		// unset.
		randomAudioSource.GetComponent<AudioSource>().volume = options.GetSoundFXVolume();
		if(randomFollowUpAudioSource != null) {
			randomFollowUpAudioSource.GetComponent<AudioSource>().volume = options.GetSoundFXVolume();
		}
	}

	private void FixedUpdate()
	{
		if(state == State.TimeBased)
		{
			if (!audioPlayed && startCountdown)
			{
				// Inside FixedUpdate, Time.deltaTime returns the fixed step, so the delay is still
				// counted in seconds.
				timeBeforeTrigger -= Time.deltaTime;

				if (timeBeforeTrigger < 0)
				{
					audioPlayed = true;
					// The follow-up delay starts when the primary plays, so it runs down while the
					// primary clip is still playing.
					timeBeforeFollowUp = Random.Range(minTimeBeforeFollowUpAudio, maxTimeBeforeFollowUpAudio);
					randomAudioSource.GetComponent<AudioSource>().PlayOneShot(randomAudioClips[Random.Range(0, randomAudioClips.Length)]);
				}
			}
		}

		if(audioPlayed && hasFollowUp && !followUpPlayed)
		{
			bool isPlaying = randomAudioSource.GetComponent<AudioSource>().isPlaying;
			// With a 3 s delay the timer drops below 1 just after 2 s, so a 4 s primary clip makes
			// the follow-up start when that clip ends.
			timeBeforeFollowUp -= Time.deltaTime;

			// Waits until the primary clip ends and under a second is left of the delay picked when
			// it started.
			if (!isPlaying && timeBeforeFollowUp < 1)
			{
				followUpPlayed = true;
				randomFollowUpAudioSource.GetComponent<AudioSource>().PlayOneShot(followUpAudioClips[Random.Range(0, followUpAudioClips.Length)]);
			}
		}

		if(shouldPrimaryReset)
		{
			// Stops once the reset count is used up, which leaves audioPlayed true and the primary
			// silent from then on.
			if (audioPlayed && amountOfTimesItShouldReset > amountOfTimesItHasReset)
			{
				timeLeftForReset -= Time.deltaTime;

				if(timeLeftForReset < 0)
				{
					// In TimeBased mode the countdown resumes with this new delay; in TriggerBased
					// mode the primary waits for another player entry.
					timeBeforeTrigger = Random.Range(minTimeBeforeAudio, maxTimeBeforeAudio);
					audioPlayed = false;
					timeLeftForReset = timeBeforeReset;
					amountOfTimesItHasReset++;
				}
			}
		}

		if(shouldFollowUpReset)
		{
			// The follow-up has its own reset count; once that is used up, followUpPlayed stays
			// true and later primaries play alone.
			if (followUpPlayed && !audioPlayed && amountOfTimesFollowUpShouldReset > amountOfTimesFollowUpHasReset)
			{
				// Cleared only once the primary has reset, so the follow-up plays again after the
				// primary's next play and not on the next steps.
				followUpPlayed = false;
				amountOfTimesFollowUpHasReset++;
			}
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		// The guard on audioPlayed stops repeat entries from replaying the clip until a reset
		// clears it.
		if (col.tag == "Player" && !audioPlayed && state == State.TriggerBased)
		{
			audioPlayed = true;
			timeBeforeFollowUp = Random.Range(minTimeBeforeFollowUpAudio, maxTimeBeforeFollowUpAudio);
			randomAudioSource.GetComponent<AudioSource>().PlayOneShot(randomAudioClips[Random.Range(0, randomAudioClips.Length)]);
		}

		// Only the first entry matters, because startCountdown is never set back to false.
		if(col.tag == "Player" && state == State.TimeBased && !startCountdown)
		{
			startCountdown = true;
		}
	}
}
