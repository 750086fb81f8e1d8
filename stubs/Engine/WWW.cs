// Stand-in for Unity's WWW: fetches at construction (http(s) through HttpClient, which honours
// http_proxy; file:// from disk), so a request is done at once.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public Texture2D texture { get { return new Texture2D(bytes); } }

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                    return;
                }
                using (var response = client.GetAsync(url).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else
                        bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }

        public AudioClip GetAudioClip() { return GetAudioClip(true); }

        /// <summary>
        /// threeD is ignored and no audio is decoded. The clip gets only a name, a length counted
        /// from the MPEG Layer III frame headers, and a load state: Loaded, or Failed after an
        /// error or when no frames are found. Unity decodes the downloaded audio into the clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD)
        {
            float length = error == null ? Mp3Length(bytes) : 0;
            return new AudioClip { name = url, length = length, loadState = length > 0 ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed };
        }

        static readonly int[] bitratesV1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] bitratesV2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        static readonly int[] sampleRatesV1 = { 44100, 48000, 32000 };

        /// <summary>Seconds of MPEG audio (Layer III) in the bytes, summed over the frame headers.</summary>
        static float Mp3Length(byte[] data)
        {
            int pos = 0;
            if (data.Length > 10 && data[0] == 'I' && data[1] == 'D' && data[2] == '3')
                pos = 10 + ((data[6] & 0x7f) << 21 | (data[7] & 0x7f) << 14 | (data[8] & 0x7f) << 7 | (data[9] & 0x7f));
            double seconds = 0;
            while (pos + 4 <= data.Length)
            {
                if (data[pos] != 0xFF || (data[pos + 1] & 0xE0) != 0xE0) { pos++; continue; }
                int version = (data[pos + 1] >> 3) & 3;      // 3: MPEG1, 2: MPEG2, 0: MPEG2.5
                int layer = (data[pos + 1] >> 1) & 3;        // 1: Layer III
                int bitrateIndex = data[pos + 2] >> 4;
                int rateIndex = (data[pos + 2] >> 2) & 3;
                if (version == 1 || layer != 1 || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3) { pos++; continue; }
                int sampleRate = sampleRatesV1[rateIndex] / (version == 3 ? 1 : version == 2 ? 2 : 4);
                int bitrate = (version == 3 ? bitratesV1 : bitratesV2)[bitrateIndex] * 1000;
                int samples = version == 3 ? 1152 : 576;
                int frameSize = samples / 8 * bitrate / sampleRate + ((data[pos + 2] >> 1) & 1);
                seconds += (double)samples / sampleRate;
                pos += frameSize;
            }
            return (float)seconds;
        }

        public void Dispose() { }
    }
}
