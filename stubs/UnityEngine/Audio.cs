// Stand-in for Unity's audio: AudioClip read from a WAV file, AudioSource (nothing is heard; its
// clock runs with the frames and the pitch), GetSpectrumData from the clip's samples.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum FFTWindow
    {
        BlackmanHarris = 5,
    }

    public sealed class AudioClip : Object
    {
        float[] data = new float[0]; // interleaved
        AudioClip() { }
        int m_Channels = 1, m_Frequency = 44100;

        public int channels => m_Channels;
        public int frequency => m_Frequency;
        public int samples => data.Length / m_Channels;
        public float length => samples / (float)m_Frequency;

        internal float Sample(int index, int channel) =>
            index >= 0 && index < samples ? data[index * m_Channels + Math.Min(channel, m_Channels - 1)] : 0;

        // Reads from offsetSamples on, wrapping round to the start as Unity does.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++)
                data[i] = this.data[(offsetSamples * m_Channels + i) % this.data.Length];
            return true;
        }

        // 16-bit PCM.
        internal static AudioClip FromWav(string file)
        {
            var b = File.ReadAllBytes(file);
            if (b.Length < 12 || BitConverter.ToUInt32(b, 0) != 0x46464952 || BitConverter.ToUInt32(b, 8) != 0x45564157)
                throw new FormatException("not a WAV file");
            var clip = new AudioClip();
            int bits = 16;
            for (int p = 12; p + 8 <= b.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, p, 4);
                int size = BitConverter.ToInt32(b, p + 4), at = p + 8;
                if (id == "fmt ")
                {
                    if (BitConverter.ToInt16(b, at) != 1) throw new FormatException("not PCM");
                    clip.m_Channels = BitConverter.ToInt16(b, at + 2);
                    clip.m_Frequency = BitConverter.ToInt32(b, at + 4);
                    bits = BitConverter.ToInt16(b, at + 14);
                }
                else if (id == "data")
                {
                    if (bits != 16) throw new FormatException(bits + "-bit samples");
                    int n = Math.Min(size, b.Length - at) / 2;
                    clip.data = new float[n - n % clip.m_Channels];
                    for (int i = 0; i < clip.data.Length; i++) clip.data[i] = BitConverter.ToInt16(b, at + 2 * i) / 32768f;
                }
                p = at + size + (size & 1);
            }
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> playing = new List<AudioSource>(); // what plays now, for the screen print

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1, m_Pitch = 1;
        [SerializeField] bool m_Loop, m_PlayOnAwake = true;
        float m_Time;
        bool m_Playing, m_Paused;

        public AudioClip clip
        {
            get => m_Clip;
            set { if (!ReferenceEquals(m_Clip, value)) { Stop(); m_Clip = value; } }
        }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp(value, 0, 1); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float time
        {
            get => m_Time;
            set => m_Time = m_Clip == null ? 0 : Mathf.Clamp(value, 0, m_Clip.length);
        }
        public bool isPlaying => m_Playing && !m_Paused;

        // Plays from the current time when stopped or paused, from the start when already playing.
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (m_Clip == null) return;
            if (isPlaying) m_Time = 0;
            m_Playing = true;
            m_Paused = false;
            if (!playing.Contains(this)) playing.Add(this);
        }
        public void Stop()
        {
            m_Playing = m_Paused = false;
            m_Time = 0;
            playing.Remove(this);
        }
        public void Pause()
        {
            if (!m_Playing) return;
            m_Paused = true;
            playing.Remove(this);
        }

        void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }
        void OnDisable() => Stop();

        internal static void Tick(float dt)
        {
            foreach (var s in playing.ToArray())
            {
                if (Dead(s.m_Clip)) { s.Stop(); continue; }
                float len = s.m_Clip.length;
                s.m_Time += dt * s.m_Pitch;
                if (s.m_Time < len) continue;
                if (s.m_Loop && len > 0) s.m_Time %= len; else s.Stop();
            }
        }

        // The magnitude spectrum of the 2n clip samples centred on the current time, windowed.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length, N = 2 * n;
            Array.Clear(samples, 0, n);
            // A buffer whose length is not a power of two comes back all zeros with no message,
            // and no bounds are checked; Unity requires a power of two from 64 to 8192 and reports
            // an error otherwise.
            if (!isPlaying || (N & (N - 1)) != 0) return;
            var re = new double[N];
            var im = new double[N];
            int start = (int)(m_Time * m_Clip.frequency) - n;
            double sum = 0;
            for (int i = 0; i < N; i++)
            {
                // The window argument is never read: a Blackman-Harris window is applied whatever
                // is passed, whereas Unity applies the window that is asked for.
                double a = 2 * Math.PI * i / (N - 1);
                double w = 0.35875 - 0.48829 * Math.Cos(a) + 0.14128 * Math.Cos(2 * a) - 0.01168 * Math.Cos(3 * a);
                re[i] = m_Clip.Sample(start + i, channel) * w;
                sum += w;
            }
            Fft(re, im);
            for (int k = 0; k < n; k++)
                samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) * 2 / sum * m_Volume);
        }

        static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j |= bit;
                if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                for (int i = 0; i < n; i += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(ang * k), wi = Math.Sin(ang * k);
                        int a = i + k, b = a + len / 2;
                        double xr = re[b] * wr - im[b] * wi, xi = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - xr; im[b] = im[a] - xi;
                        re[a] += xr; im[a] += xi;
                    }
            }
        }
    }
}
