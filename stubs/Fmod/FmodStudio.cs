// Stand-in for the FMOD Studio API (the FMOD and FMOD.Studio C# wrapper over the native fmod and
// fmodstudio libraries), which no package registry serves. It holds only the calls that
// TalteroAudio.FmodEngine makes and plays no sound. A bank here is UTF-8 text with one event path
// a line; its events can be looked up while it is loaded, and their instances keep their playing,
// paused and volume state so that a run or a test can see what plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_EVENT_NOTFOUND,
        ERR_FILE_BAD,
        ERR_INVALID_HANDLE
    }

    [Flags]
    public enum INITFLAGS
    {
        NORMAL = 0
    }
}

namespace FMOD.Studio
{
    [Flags]
    public enum INITFLAGS
    {
        NORMAL = 0
    }

    public enum LOAD_BANK_FLAGS
    {
        NORMAL = 0
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    public class System
    {
        private List<Bank> _banks = new List<Bank>();
        private Bus _masterBus = new Bus();

        public static RESULT create(out System system)
        {
            system = new System();
            return RESULT.OK;
        }

        public RESULT initialize(int maxChannels, INITFLAGS studioFlags, FMOD.INITFLAGS flags, IntPtr extraDriverData)
        {
            return RESULT.OK;
        }

        public RESULT loadBankMemory(byte[] buffer, LOAD_BANK_FLAGS flags, out Bank bank)
        {
            var paths = Encoding.UTF8.GetString(buffer)
                .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            bank = new Bank(this, paths.Select(path => new EventDescription(path, _masterBus)));
            _banks.Add(bank);
            return RESULT.OK;
        }

        public RESULT getEvent(string path, out EventDescription description)
        {
            description = _banks.SelectMany(bank => bank.Events).FirstOrDefault(e => e.Path == path);
            return description == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }

        public RESULT getBus(string path, out Bus bus)
        {
            bus = _masterBus;
            return RESULT.OK;
        }

        public RESULT update()
        {
            return RESULT.OK;
        }

        internal void Remove(Bank bank)
        {
            _banks.Remove(bank);
        }
    }

    public class Bank
    {
        private System _system;

        internal Bank(System system, IEnumerable<EventDescription> events)
        {
            _system = system;
            Events = events.ToList();
        }

        internal List<EventDescription> Events { get; private set; }

        public RESULT unload()
        {
            foreach (var description in Events)
            {
                description.releaseAllInstances();
            }

            _system.Remove(this);
            return RESULT.OK;
        }
    }

    public class Bus
    {
        private bool _paused;

        public RESULT setPaused(bool paused)
        {
            _paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            paused = _paused;
            return RESULT.OK;
        }
    }

    public class EventDescription
    {
        private List<EventInstance> _instances = new List<EventInstance>();
        private Bus _bus;

        internal EventDescription(string path, Bus bus)
        {
            Path = path;
            _bus = bus;
        }

        internal string Path { get; private set; }

        public RESULT getPath(out string path)
        {
            path = Path;
            return RESULT.OK;
        }

        public RESULT createInstance(out EventInstance instance)
        {
            instance = new EventInstance(this, _bus);
            _instances.Add(instance);
            return RESULT.OK;
        }

        /// <summary>
        /// The instances that have been created and not yet released, or released and still playing.
        /// </summary>
        public RESULT getInstanceList(out EventInstance[] array)
        {
            array = _instances.ToArray();
            return RESULT.OK;
        }

        public RESULT releaseAllInstances()
        {
            foreach (var instance in _instances.ToList())
            {
                instance.stop(STOP_MODE.IMMEDIATE);
                instance.release();
            }

            return RESULT.OK;
        }

        internal void Remove(EventInstance instance)
        {
            _instances.Remove(instance);
        }
    }

    public class EventInstance
    {
        private EventDescription _description;
        private Bus _bus;
        private bool _playing;
        private bool _paused;
        private bool _released;
        private float _volume = 1.0f;

        internal EventInstance(EventDescription description, Bus bus)
        {
            _description = description;
            _bus = bus;
        }

        public RESULT start()
        {
            _playing = true;
            return RESULT.OK;
        }

        /// <summary>
        /// A released instance is gone once it stops.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            _playing = false;

            if (_released)
            {
                _description.Remove(this);
            }

            return RESULT.OK;
        }

        public RESULT release()
        {
            _released = true;

            if (!_playing)
            {
                _description.Remove(this);
            }

            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = _playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            _paused = paused;
            return RESULT.OK;
        }

        /// <summary>
        /// An instance is paused by its own flag or by the paused bus it plays through.
        /// </summary>
        public RESULT getPaused(out bool paused)
        {
            bool busPaused;
            _bus.getPaused(out busPaused);
            paused = _paused || busPaused;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            _volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = _volume;
            return RESULT.OK;
        }
    }
}
