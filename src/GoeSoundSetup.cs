/*
 * Serializable inspector setting that, when enablePlay is set, plays a preset sound by asset name
 * with its volume and pitch.
 */
using UnityEngine;

[System.Serializable]
public class GoeSoundSetup
{
    public string soundAssetName;
    public bool enablePlay = true;
    public float volume = 1.0f;
    public float pitch = 1.0f;

    public void Play()
    {
        if ( enablePlay )
        {
            GoeSoundManager2.Instance.PlayPresetSe( soundAssetName, volume, pitch );
        }
    }

}
