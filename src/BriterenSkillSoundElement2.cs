/*
 * Plays one sound effect per run at audioVolume and audioPitch, lowering a once-only run to a
 * near-zero volume, and lists audioName as an asset bundle.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Sound/" + "BriterenSkillSoundElement2")]
public class BriterenSkillSoundElement2 : BriterenSkillBaseElement2 {
	public string audioName;
	public float audioVolume = 1f;
	public float audioPitch = 1f;

	public override void GetAssetBundles(ArrayList abnames)
	{
		abnames.Add(audioName);
	}

    public override void RunElement()
    {
        if (recoveryFlag) return;
        float volume = audioVolume;
		//リコール時のボリュームをミュートにしたかった。
		//しかし、0ではアセットの読み込みに失敗するのでほとんど0のミュートとする。
		if (onceFlag) {
			volume = 0.0002f;
		}

        // Names starting with P_ are played as asset sounds, and all others as preset sounds.
        if (audioName.IndexOf("P_") == 0)
        {
            GoeSoundManager2.Instance.PlayAssetSe(audioName, volume, audioPitch);
        }
        else
        {
            GoeSoundManager2.Instance.PlayPresetSe(audioName, volume, audioPitch);
        }
    }
}
