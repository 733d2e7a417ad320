using FMOD.Studio;
using GalraLin.XML;
using System.Collections.Generic;
using System.IO;

namespace TalteroAudio.FmodEngine
{
    /// <summary>
    /// Owns the FMOD Studio system: one bank per content pack, tunes by name and sound events by
    /// path. The system starts with the first bank. A bank or event that isn't there gives nothing,
    /// so the game stays silent instead of failing.
    /// </summary>
    public static class FmodEngine
    {
        private static FMOD.Studio.System _system;
        private static Dictionary<string, Bank> _banks = new Dictionary<string, Bank>();

        /// <summary>
        /// Pack "Forest" reads its bank from "Content/Banks/Forest.bank". Loading a loaded bank
        /// again does nothing.
        /// </summary>
        public static void LoadBank(string bankName, IXMLLoader loader)
        {
            if (_banks.ContainsKey(bankName))
            {
                return;
            }

            Stream stream = loader.GetResourceStream("Content/Banks/" + bankName + ".bank");
            if (stream == null)
            {
                return;
            }

            byte[] buffer;
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                stream.Dispose();
                buffer = memoryStream.ToArray();
            }

            Bank bank;
            if (GetSystem().loadBankMemory(buffer, LOAD_BANK_FLAGS.NORMAL, out bank) == FMOD.RESULT.OK)
            {
                _banks.Add(bankName, bank);
            }
        }

        public static void UnloadBank(string bankName)
        {
            Bank bank;
            if (_banks.TryGetValue(bankName, out bank))
            {
                bank.unload();
                _banks.Remove(bankName);
            }
        }

        public static void UnloadAll()
        {
            foreach (var bank in _banks.Values)
            {
                bank.unload();
            }

            _banks.Clear();
        }

        /// <summary>
        /// The tune "MenuMusic" is the event "event:/Music/MenuMusic"; null when no loaded bank has it.
        /// </summary>
        public static FmodTune GetTune(string name)
        {
            EventDescription description = GetEventDescription("event:/Music/" + name);
            return description == null ? null : new FmodTune(description);
        }

        public static EventDescription GetEventDescription(string path)
        {
            EventDescription description;
            if (_system == null || _system.getEvent(path, out description) != FMOD.RESULT.OK)
            {
                return null;
            }

            return description;
        }

        /// <summary>
        /// Lets the system process started and stopped events; called once a frame.
        /// </summary>
        public static void Update()
        {
            _system?.update();
        }

        /// <summary>
        /// Pauses everything that plays, while the game has lost focus.
        /// </summary>
        public static void Suspend()
        {
            SetPaused(true);
        }

        public static void Resume()
        {
            SetPaused(false);
        }

        private static void SetPaused(bool paused)
        {
            Bus masterBus;
            if (_system != null && _system.getBus("bus:/", out masterBus) == FMOD.RESULT.OK)
            {
                masterBus.setPaused(paused);
            }
        }

        private static FMOD.Studio.System GetSystem()
        {
            if (_system == null)
            {
                FMOD.Studio.System.create(out _system);
                _system.initialize(512, INITFLAGS.NORMAL, FMOD.INITFLAGS.NORMAL, System.IntPtr.Zero);
            }

            return _system;
        }
    }
}
