/*
 * Turns script assets and numbers into robot speech on one AudioSource. PlayScript loads a script
 * by name and runs ScriptSequence, which walks its segments in order: it waits on each trigger and
 * delay, then plays the segment's clip or speaks its number. While a script runs, other names are
 * queued and started one at a time when it ends. Segment triggers reach the sequence only through
 * OnTriggered setting the shared _triggered flag. Numbers are split into three-digit groups, and
 * each group is spoken as hundreds, tens and units, then thousand, million or billion.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speaks for the robot through one AudioSource. Only one script plays at a time, and scripts
/// requested meanwhile wait in _queuedScriptNames.
/// </summary>
public class AudioController : MonoBehaviour
{
	[Header("Number Audio")]
	[SerializeField]
	private AudioClip[] _singleDigits;
	[SerializeField]
	private AudioClip[] _teens;
	[SerializeField]
	private AudioClip[] _tens;
	[SerializeField]
	private AudioClip _and;
	[SerializeField]
	private AudioClip _hundred;
	[SerializeField]
	private AudioClip _thousand;
	[SerializeField]
	private AudioClip _million;
	[SerializeField]
	private AudioClip _billion;

	private AudioSource _audioSource;
	private Coroutine _scriptCoroutine;

	private string _playingScriptName;
	private List<string> _queuedScriptNames;
	/// <summary>
	/// Set by a segment's trigger callback. It is cleared when a clip looks ahead to a triggered
	/// next segment, so a trigger fired during that clip lets the next segment skip its wait, and
	/// when a triggered segment has used it.
	/// </summary>
	private bool _triggered;

	public void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
		_queuedScriptNames = new List<string>();
	}

	/// <summary>
	/// Plays one clip and finishes after its length. It bypasses the script state and queue, so it
	/// can overlap a running script on the same source.
	/// </summary>
	public IEnumerator PlayAudio(AudioClip audioClip)
	{
		_audioSource.PlayOneShot(audioClip);
		yield return new WaitForSeconds(audioClip.length);
	}

	public IEnumerator PlayScript(string scriptName, System.Action finishedCallback)
	{
		// _playingScriptName acts as the busy flag. It is non-null from a successful load until
		// ScriptSequence has finished every segment.
		if (_playingScriptName == null)
		{
			Debug.Log("Playing: " + scriptName);
			var scriptStaticData = Resources.Load<RobotScriptStaticData>("Data/Robot/Scripts/" + scriptName);
			if (scriptStaticData != null)
			{
				_playingScriptName = scriptName;
				// Yielding the started coroutine keeps the caller's coroutine alive until the
				// whole script has finished, along with any queued script it chains into.
				yield return _scriptCoroutine = StartCoroutine(ScriptSequence(scriptStaticData, finishedCallback));
			}
			else
			{
				Debug.Log("Attempted to play a script segment that does not exist");
			}
		}
		else if (scriptName != _playingScriptName)
		{
			Debug.Log("Queueing: " + scriptName);
			// The finishedCallback is not stored with the name, so a queued script later runs with
			// no callback. The same name can be queued more than once.
			_queuedScriptNames.Add(scriptName);
		}
		else
		{
			Debug.Log("Attempted to play same script segment as one that is already playing");
		}
	}

	/// <summary>
	/// Each segment waits for its trigger unless that is None, then for its delay, then plays its
	/// audio.
	/// </summary>
	private IEnumerator ScriptSequence(RobotScriptStaticData scriptStaticData, System.Action finishedCallback)
	{
		var segmentIndex = 0;
		while (segmentIndex < scriptStaticData.scriptSegments.Length)
		{
			var scriptSegment = scriptStaticData.scriptSegments[segmentIndex];

			// Registers OnTriggered with this segment; the matching Destroy runs after the
			// segment's audio.
			scriptSegment.Initialize(OnTriggered);

			if (scriptSegment.trigger != ScriptSegment.AudioTrigger.None)
			{
				if (!_triggered)
				{
					Debug.Log("Still Waiting");
					while (!_triggered)
					{
						yield return null;
					}
				}
				// Consumes the trigger so it cannot also satisfy a later segment.
				_triggered = false;
			}

			if (scriptSegment.delaySeconds > 0)
			{
				yield return new WaitForSeconds(scriptSegment.delaySeconds);
			}

			AudioClip clip = null;
			if (scriptSegment.audioStaticData.type == RobotAudioStaticData.Type.AudioClip)
			{
				clip = scriptSegment.audioStaticData.audioClip;
			}
			else if (scriptSegment.audioStaticData.type == RobotAudioStaticData.Type.Mutato)
			{
				Debug.Log("Play Mutato");
			}
			else if (scriptSegment.audioStaticData.type == RobotAudioStaticData.Type.Number)
			{
				var numberClips = GetNumberAudioClips(scriptSegment.audioStaticData.number);
				// Number clips play back to back inside this branch. Clip is reset afterwards, so
				// the shared playback step below skips them.
				while (numberClips.Count > 0)
				{
					clip = numberClips[0];

					_audioSource.PlayOneShot(clip);
					numberClips.RemoveAt(0);
					yield return new WaitForSeconds(clip.length);
				}
				clip = null;
			}
			else
			{
				Debug.LogError("Unknown Robot Audio Type");
			}

			if (clip != null)
			{
				_audioSource.PlayOneShot(clip);

				if (scriptStaticData.scriptSegments.Length > segmentIndex + 1)
				{
					var nextScriptSegment = scriptStaticData.scriptSegments[segmentIndex + 1];
					// When the next segment has a trigger, its listener is armed now and the clip
					// is cut short if the trigger fires. _triggered stays set, so the next
					// iteration passes its wait at once.
					if (nextScriptSegment.trigger != ScriptSegment.AudioTrigger.None)
					{
						Debug.Log("Waiting");
						_triggered = false;
						nextScriptSegment.Initialize(OnTriggered);
						var secondsPlayed = 0f;
						while (secondsPlayed < clip.length && _triggered == false)
						{
							yield return null;
							secondsPlayed += Time.deltaTime;
						}
						nextScriptSegment.Destroy();

						if (_triggered)
						{
							_audioSource.Stop();
						}
					}
					else
					{
						yield return new WaitForSeconds(clip.length);
					}
				}
				else
				{
					yield return new WaitForSeconds(clip.length);
				}
			}
			scriptSegment.Destroy();
			segmentIndex++;
		}

		_playingScriptName = null;
		if (finishedCallback != null)
		{
			finishedCallback();
		}

		// Only the oldest queued name starts, after the callback. The chained PlayScript ends the
		// same way, so the queue drains one name per finished script.
		if (_queuedScriptNames.Count > 0)
		{
			var nextScriptName = _queuedScriptNames[0];
			_queuedScriptNames.RemoveAt(0);
			yield return StartCoroutine(PlayScript(nextScriptName, null));
		}
	}

	private void OnTriggered()
	{
		_triggered = true;
	}

	private List<AudioClip> GetNumberAudioClips(int number)
	{
		var clips = new List<AudioClip>();
		var splitNumber = SplitNumber(number);
		// Sets the scale index for the first group. For 1,234,567 the groups are [1, 234, 567],
		// and the index runs 1 (million), then 0 (thousand), then -1 (no scale word).
		var significantDigitFactor = splitNumber.Length - 2;
		foreach (var numberChunk in splitNumber)
		{
			clips.AddRange(GetNumberChunkAudioClips(numberChunk));
			// Zero groups get no scale word, so 1,000,005 is spoken as one million five.
			if (significantDigitFactor >= 0 && numberChunk > 0)
			{
				clips.Add(GetSignificantDigitAudioClip(significantDigitFactor));
			}
			significantDigitFactor--;
		}
		return clips;
	}

	private List<AudioClip> GetNumberChunkAudioClips(int chunk)
	{
		var clips = new List<AudioClip>();
		// Expects 0 to 999. For 115 the clips are singleDigits[0], hundred, and, teens[5]; for 42
		// they are tens[3] and singleDigits[1]. Zero or negative chunks add nothing.
		if (chunk >= 100)
		{
			clips.Add(_singleDigits[(chunk / 100) - 1]);
			clips.Add(_hundred);
			if (chunk % 100 > 0)
			{
				clips.Add(_and);
			}
			chunk %= 100;
		}
		if (chunk >= 10)
		{
			//add "ten", "eleven", ..., "nineteen" clip because it's irregular
			if (chunk < 20)
			{
				clips.Add(_teens[chunk - 10]);
				chunk = 0; //we've used 2 digits for this + hundreds, so we can skip the other steps
			}
			else
			{
				clips.Add(_tens[(chunk / 10) - 1]);
				chunk %= 10; //just take the remainder mod 10 to play the digit clips
			}
		}
		if (chunk > 0)
		{
			clips.Add(_singleDigits[chunk - 1]);
		}
		return clips;
	}

	private AudioClip GetSignificantDigitAudioClip(int index)
	{
		if (index == 0)
		{
			return _thousand;
		}
		else if (index == 1)
		{
			return _million;
		}
		else if (index == 2)
		{
			return _billion;
		}
		// An int has at most four groups, so the index passed in stays at or below 2.
		return null;
	}

	private int[] SplitNumber(int value)
	{
		// Counts three-digit groups from the base-1000 logarithm; zero and negatives count as one
		// group. For 1234 the log is about 1.03, giving 2 groups, and the Select yields 1234/1000
		// = 1, then 1234 % 1000 = 234, most significant first.
		var numberOfDigits = value > 0 ? (int)(1 + System.Math.Log(value, 1000)) : 1;
		var numbers = Enumerable.Range(1, numberOfDigits)
				 .Select(n => (int)(value / System.Math.Pow(1000, numberOfDigits - n)) % 1000);
		return numbers.ToArray();
	}
}
