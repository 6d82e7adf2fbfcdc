/*
 * A serializable set of four UnityEngine.QualityLevel values, one for each tier from fast to
 * fantastic.
 */
using UnityEngine;

[System.Serializable]
public class QualityLevelSet {
    public UnityEngine.QualityLevel fastQuality;
    public UnityEngine.QualityLevel goodQuality;
    public UnityEngine.QualityLevel beautifulQuality;
    public UnityEngine.QualityLevel fantasticQuality;
}
