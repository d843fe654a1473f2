/*
 * ScriptableObject that stores an AudioClip's samples as 16-bit PCM bytes in the platform's byte
 * order. It also keeps the sample count, channel count and frequency, so the audio can be rebuilt
 * from this data.
 */
using System.Collections.Generic;

using UnityEngine;
[System.Serializable]
public class Mp3Script : ScriptableObject
{
    public string Name;

    public int sampleCnt;

    public int channel;

    public int frequency;

    public byte[] bytesData;

    public float volume = 1f;

    public void Refresh(AudioClip ac)
    {
        float[] pData = new float[ac.samples * ac.channels];
        ac.GetData(pData, 0);
        short[] samples = new short[pData.Length];
        bytesData = new byte[pData.Length * 2];
        int rescaleFactor = 32767;      //to convert float to Int16
        for (int i = 0; i < pData.Length; i++)
        {
            // Scaling by 32767 maps -1..1 onto the short range; for example, 0.5 becomes 16383
            // after truncation. Each short takes two bytes at offset i*2.
            samples[i] = (short)(pData[i] * rescaleFactor);
            System.BitConverter.GetBytes(samples[i]).CopyTo(bytesData, i * 2);
        }
        sampleCnt = ac.samples;
        channel = ac.channels;
        frequency = ac.frequency;
    }
}
