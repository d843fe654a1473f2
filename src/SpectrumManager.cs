/*
 * Finds onsets in the playing audio by spectral flux. Each frame Update samples audioS's spectrum,
 * and AnalyzeSpectrum stores the rise from the previous frame's spectrum as one SpectralFluxInfo.
 * Once thresholdWindowSize samples exist, each frame one older sample gets a threshold from the
 * mean flux around it, and the sample just before it is marked a peak when its flux above
 * threshold beats both neighbours.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpectralFluxInfo
{
    public float time; // the end time for the current sample
    public float spectralFlux;
    public float threshold;
    public float prunedSpectralFlux;
    public bool isPeak;
}

public class SpectrumManager : MonoBehaviour
{
    List<SpectralFluxInfo> spectralFluxSamples = new List<SpectralFluxInfo>();
    public float thresholdMultiplier = 10f;
    public int thresholdWindowSize = 60;
    /// <summary>
    /// GetSpectrumData needs a power of two from 64 to 8192; Start reads it to size the buffers, so
    /// set it before Start.
    /// </summary>
    public int numSamples = 1024;
    float[] curSpectrum;
    float[] preSpectrum;
    float[] spectrum;
    /// <summary>
    /// With the default window of 60, the newest sample's index stays idxToProcess + 54, leaving 30
    /// later samples for the threshold and idx - 2 for the peak check.
    /// </summary>
    int idxToProcess = 5; // we need at least a few preceding spectral flux samples
    public AudioSource audioS;
    #region 频谱
    void Start()
    {
        spectrum = new float[numSamples];
        curSpectrum = new float[numSamples];
        preSpectrum = new float[numSamples];
    }

    void Update()
    {
        audioS.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);
        AnalyzeSpectrum(spectrum, audioS.time);
    }

    public void AnalyzeSpectrum(float[] _spectrum, float _time)
    {
        // we store the current spectrum and keep the preceding one for use
        SetCurSpectrum(_spectrum);

        // info for the current min determines whether it's a peak
        SpectralFluxInfo info = new SpectralFluxInfo();
        info.time = _time;
        info.spectralFlux = CalculateRectifiedSpectralFlux();
        spectralFluxSamples.Add(info);

        if (spectralFluxSamples.Count >= thresholdWindowSize)
        {
            spectralFluxSamples[idxToProcess].threshold = GetFluxThreshold(idxToProcess);
            spectralFluxSamples[idxToProcess].prunedSpectralFlux = GetPrunedSpectralFlux(idxToProcess);

            int actualPeakSpectralFluxInfoIdx = idxToProcess - 1;

            if (IsPeak(actualPeakSpectralFluxInfoIdx))
            {
                spectralFluxSamples[actualPeakSpectralFluxInfoIdx].isPeak = true;
                Debug.Log(Time.frameCount + "     " + 111111);
            }

            idxToProcess++;
        }
    }

    public void SetCurSpectrum(float[] _spectrum)
    {
        curSpectrum.CopyTo(preSpectrum, 0);
        _spectrum.CopyTo(curSpectrum, 0);
    }

    private float CalculateRectifiedSpectralFlux()
    {
        float sum = 0;

        for (int i = 0; i < numSamples; i++)
        {
            // Only rising bins count; on the first frame preSpectrum is all zero, so the flux is
            // the whole spectrum's sum.
            sum += Mathf.Max(0, curSpectrum[i] - preSpectrum[i]);
        }

        return sum;
    }

    private float GetFluxThreshold(int _spectralFluxIndex)
    {
        // Example at index 5 with window 60: start clips to 0 and end is 35, so the mean covers
        // samples 0 to 34, since end is exclusive.
        int start = Mathf.Max(0, _spectralFluxIndex - thresholdWindowSize / 2);
        int end = Mathf.Min(spectralFluxSamples.Count - 1, _spectralFluxIndex + thresholdWindowSize / 2);
        float sum = 0;

        for (int i = start; i < end; i++)
        {
            sum += spectralFluxSamples[i].spectralFlux;
        }

        return sum / (end - start) * thresholdMultiplier;
    }

    private float GetPrunedSpectralFlux(int _spectralFluxIndex)
    {
        return Mathf.Max(0, spectralFluxSamples[_spectralFluxIndex].spectralFlux - spectralFluxSamples[_spectralFluxIndex].threshold);
    }

    private bool IsPeak(int _spectralFluxIndex)
    {
        return spectralFluxSamples[_spectralFluxIndex].prunedSpectralFlux > spectralFluxSamples[_spectralFluxIndex + 1].prunedSpectralFlux && spectralFluxSamples[_spectralFluxIndex].prunedSpectralFlux > spectralFluxSamples[_spectralFluxIndex - 1].prunedSpectralFlux;
    }
    #endregion
}
