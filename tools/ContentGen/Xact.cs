using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ContentGen
{
    /// <summary>
    /// Placeholder XACT files in the layouts MonoGame's AudioEngine, WaveBank and SoundBank read:
    /// one settings file, and per bank a wave bank (silence, tone) and a sound bank whose cues play
    /// the tone ("silence" plays the silence).
    /// </summary>
    static class Xact
    {
        const string Folder = @"MelmeVan.Content\Audio\";

        const int Rate = 22050;

        static readonly string[] Categories = { "Global", "Default", "Music" };

        /// <summary>
        /// Cue-instance variables: SoundME sets "Distance"; Cue.Apply3D sets both.
        /// </summary>
        static readonly (string Name, float Min, float Max)[] Variables = { ("Distance", 0, float.MaxValue), ("OrientationAngle", -180, 180) };

        /// <summary>
        /// Cues in Music loop, and Music holds one instance, so a new score replaces the playing one.
        /// </summary>
        static readonly (string Name, string Category, short[] Tone, string Cues)[] Banks =
        {
            ("Scores", "Music", Tone(440, 0.3, 1.0, 0.15),
                "silence intro credits Menu Stage1 HallParte2 HallParte3 NivelOnomatopeyas PlayerDiesTheme Examen NivelAparatos NivelOido Final NivelSignos Flauta"),
            ("Common", "Default", Tone(660, 0.15, 0.15, 0.3),
                "PlayerJump FootStept PlayerDies saraDrop Cricket Snore Miau MiauB MiauC CatPurr Birds WaterFall PhoneRing TipPopUp TipClose AudioBoxPopUp " +
                "ChangeFrecuency HappyBaby MenuOk MenuSwitch MenuBack Wind Bee Rocks Earthquake Frog FrogSand FrogDevice DeviceTaken Slap"),
        };

        internal static void Write(string root)
        {
            Program.Write(root, Folder + "MelmeVan.xgs", Settings());
            foreach (var bank in Banks)
            {
                Program.Write(root, Folder + bank.Name + ".xwb", WaveBank(bank.Name, new short[Rate / 2], bank.Tone));
                Program.Write(root, Folder + bank.Name + ".xsb", SoundBank(bank.Name, Array.IndexOf(Categories, bank.Category), bank.Cues.Split(' ')));
            }
        }

        /// <summary>
        /// 16-bit mono: a sine of the given length with 5 ms ramps, then silence up to total.
        /// </summary>
        static short[] Tone(double hz, double seconds, double total, double level)
        {
            int n = (int)(seconds * Rate), ramp = Rate / 200;
            return Enumerable.Range(0, (int)(total * Rate)).Select(i => (short)(i >= n ? 0 :
                32767 * level * Math.Min(1, Math.Min(i, n - i) / (double)ramp) * Math.Sin(2 * Math.PI * hz * i / Rate))).ToArray();
        }

        static byte[] Name64(string name)
        {
            byte[] b = new byte[64];
            Encoding.ASCII.GetBytes(name, b);
            return b;
        }

        static byte[] Names(string[] names)
        {
            return Encoding.ASCII.GetBytes(string.Concat(names.Select(n => n + "\0")));
        }

        /// <summary>
        /// XGSF version 42: header (77 bytes), categories (10 bytes each), variables (13 bytes
        /// each), then the null-terminated names.
        /// </summary>
        static byte[] Settings()
        {
            var m = new MemoryStream();
            var w = new BinaryWriter(m);
            int cats = 77, vars = cats + 10 * Categories.Length, catNames = vars + 13 * Variables.Length;
            w.Write("XGSF"u8);
            w.Write((ushort)46);
            w.Write((ushort)42);
            w.Write((ushort)0);
            w.Write(0L);
            w.Write((byte)3);
            w.Write((ushort)Categories.Length);
            w.Write((ushort)Variables.Length);
            w.Write(new byte[10]);
            w.Write(cats);
            w.Write(vars);
            w.Write(new byte[16]);
            w.Write(catNames);
            w.Write(catNames + Names(Categories).Length);
            w.Write(new byte[12]);
            foreach (string c in Categories)
            {
                // Instance limit (255 = none), fade in/out, flags, unknown, volume 0 dB, public (+ music).
                bool music = c == "Music";
                w.Write((byte)(music ? 1 : 255));
                w.Write(new byte[7]);
                w.Write((byte)0xb4);
                w.Write((byte)(music ? 3 : 2));
            }
            foreach (var v in Variables)
            {
                // Public, per cue instance.
                w.Write((byte)5);
                w.Write(0f);
                w.Write(v.Min);
                w.Write(v.Max);
            }
            w.Write(Names(Categories));
            w.Write(Names(Variables.Select(v => v.Name).ToArray()));
            return m.ToArray();
        }

        /// <summary>
        /// WBND version 46: header with five segments, bank data, 24-byte entries, PCM data.
        /// </summary>
        static byte[] WaveBank(string name, params short[][] waves)
        {
            var m = new MemoryStream();
            var w = new BinaryWriter(m);
            int entries = 52 + 84, data = entries + 24 * waves.Length;
            w.Write("WBND"u8);
            w.Write(46);
            w.Write(44);
            foreach (int i in new[] { 52, 84, entries, 24 * waves.Length, 0, 0, 0, 0, data, 2 * waves.Sum(s => s.Length) })
            {
                w.Write(i);
            }
            w.Write(0);
            w.Write(waves.Length);
            w.Write(Name64(name));
            w.Write(24);
            w.Write(0);
            w.Write(4);
            int offset = 0;
            foreach (short[] wave in waves)
            {
                // PCM, 1 channel, rate, block align 2, 16 bits.
                w.Write(0);
                w.Write(1 << 2 | Rate << 5 | 2 << 23 | int.MinValue);
                w.Write(offset);
                w.Write(2 * wave.Length);
                w.Write(0L);
                offset += 2 * wave.Length;
            }
            foreach (short s in waves.SelectMany(s => s))
            {
                w.Write(s);
            }
            return m.ToArray();
        }

        /// <summary>
        /// SDBK version 43: header (74 bytes), wave bank name, simple cues, cue names, then per cue
        /// a complex sound of one clip whose one event plays track 1 (track 0 for "silence").
        /// </summary>
        static byte[] SoundBank(string name, int category, string[] cues)
        {
            var m = new MemoryStream();
            var w = new BinaryWriter(m);
            int n = cues.Length, simple = 74 + 64, names = simple + 5 * n, sounds = names + Names(cues).Length;
            w.Write("SDBK"u8);
            w.Write((ushort)46);
            w.Write((ushort)43);
            w.Write((ushort)0);
            w.Write(0L);
            w.Write((byte)1);
            w.Write((ushort)n);
            w.Write((ushort)0);
            w.Write((ushort)0);
            w.Write((ushort)n);
            w.Write((byte)1);
            w.Write((ushort)n);
            w.Write((ushort)Names(cues).Length);
            w.Write((ushort)0);
            foreach (int i in new[] { simple, 0, names, 0, 0, 0, 74, 0, 0, sounds })
            {
                w.Write(i);
            }
            w.Write(Name64(name));
            for (int i = 0; i < n; i++)
            {
                w.Write((byte)0);
                w.Write(sounds + 36 * i);
            }
            w.Write(Names(cues));
            for (int i = 0; i < n; i++)
            {
                // Sound: complex, category, volume 0 dB, pitch, priority, filter, one clip.
                w.Write((byte)1);
                w.Write((ushort)category);
                w.Write((byte)0xb4);
                w.Write(new byte[5]);
                w.Write((byte)1);
                // Clip: volume, offset of its events, filter.
                w.Write((byte)0xb4);
                w.Write(sounds + 36 * i + 19);
                w.Write(0);
                // One PlayWave event at 0 ms: flags, track, wave bank 0, loop count (255 = forever), pan.
                w.Write((byte)1);
                w.Write(1);
                w.Write(new byte[4]);
                w.Write((ushort)(cues[i] == "silence" ? 0 : 1));
                w.Write((byte)0);
                w.Write((byte)(category == 2 ? 255 : 0));
                w.Write(0);
            }
            return m.ToArray();
        }
    }
}
