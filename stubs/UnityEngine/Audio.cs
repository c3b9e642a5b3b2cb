// Stand-in for UnityEngine.AudioSource and AudioClip (the Unity engine cannot be had here): nothing is heard; a
// source counts as playing for its clip's length after Play (for ever when looping) and for a one-shot's length
// after PlayOneShot. Clips are placeholders with a name and a length.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip _clip;
        [SerializeField]
        private bool _loop;

        [System.NonSerialized]
        private bool _playing;
        [System.NonSerialized]
        private float _clipEndTime;
        [System.NonSerialized]
        private float _oneShotEndTime;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool isPlaying
        {
            get { return (_playing && (_loop || Time.time < _clipEndTime)) || Time.time < _oneShotEndTime; }
        }

        public void Play()
        {
            if (_clip == null)
            {
                return;
            }
            _playing = true;
            _clipEndTime = Time.time + _clip.length;
        }

        /// <summary>
        /// Stops the clip and the one-shots alike.
        /// </summary>
        public void Stop()
        {
            _playing = false;
            _oneShotEndTime = Time.time;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }
            _oneShotEndTime = Mathf.Max(_oneShotEndTime, Time.time + clip.length);
        }
    }

    public class AudioClip : Object
    {
        private float _length;

        private AudioClip()
        {
        }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float length { get { return _length; } }

        /// <summary>
        /// Unity's own factory; a clip of lengthSamples / frequency seconds.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip._length = (float)lengthSamples / frequency;
            return clip;
        }
    }
}
