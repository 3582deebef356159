// Stand-in for FMODNet, the sound library, which no package registry serves. There is no sound
// device here: a sound checks that its file can be opened and keeps whether it is playing.
using System.IO;

namespace FMODNet
{
    public class SoundDeviceConfiguration
    {
        public int MaximumAllowedSounds { get; set; }
        public bool DebugMode { get; set; }
        public int StreamBufferSize { get; set; }
    }

    public class SoundDevice
    {
        private SoundDeviceConfiguration _configuration;

        public void Initialize(SoundDeviceConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Opens the file as a real device would, so a missing file throws.
        /// </summary>
        public Sound CreateSound(string fileName)
        {
            using (File.OpenRead(fileName))
            {
            }
            return new Sound();
        }
    }

    public class Sound
    {
        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }
    }
}
