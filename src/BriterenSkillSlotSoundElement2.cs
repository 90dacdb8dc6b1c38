/*
 * Extends the sound element for a slot machine: in the loop modes a run sets a play flag, and each
 * frame Update asks the parent slot battle controller whether the reels have stopped. Once they
 * have, a long loop fades out the sound it started, and both loop modes mark the element ended and
 * end the parent skill. SE_NONE behaves like the base sound element and is never polled.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/" + "BriterenSkillSlotSoundElement2")]
public class BriterenSkillSlotSoundElement2 : BriterenSkillSoundElement2 {

    public enum PlayMode
    {
        SE_NONE,
        SE_LONG_LOOP,
        SE_SHORT_LOOP,
    }

    public PlayMode playMode;
    private BriterenSlotBattleController2 slotBattleCont;
    private bool setBc;
    public bool isKakuhen;
    /// <summary>
    /// Set by RunElement in the loop modes and cleared by slotSoundStop, so Update polls only
    /// between those points.
    /// </summary>
    private bool play;

    /// <summary>
    /// Id returned by the sound manager for a long loop. It stays -1 until played, and Update waits
    /// while it is negative.
    /// </summary>
    private int soundID = -1;
    public float soundStopFadeTime = 0.3f;

    //------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        this.setBc = false;
        this.soundID = -1;
        this.play = false;
    }

    //------------------------------------------------------------------------------
    public override void GetAssetBundles(System.Collections.ArrayList abnames)
    {
        base.GetAssetBundles(abnames);
    }

    //------------------------------------------------------------------------------
    //	毎フレーム処理
    //------------------------------------------------------------------------------
    protected override void Update()
    {
        if (this.playMode == PlayMode.SE_NONE)
        {
            return;
        }

        if (!this.play)
        {
            return;
        }

        // base.Update runs only while a loop mode is playing.
        base.Update();

        if (this.playMode == PlayMode.SE_LONG_LOOP)
        {
            if (this.soundID < 0)
            {
                return;
            }
        }

        this.setSlotBattleCont();

        if (this.slotBattleCont == null)
        {
            return;
        }

        bool f = this.slotBattleCont.isReelStopState(this.isKakuhen);
        if (!f)
        {
            return;
        }

        // slotSoundStop clears play, so this fires once per run.
        this.slotSoundStop(this.playMode, this.soundID, this.soundStopFadeTime);
    }

    //------------------------------------------------------------------------------
    public override void RunElement()
    {
        switch (this.playMode)
        {
            case PlayMode.SE_SHORT_LOOP:
                this.play = true;
                base.RunElement();
                break;
            default:
                base.RunElement();
                break;
            // Plays the sound itself instead of calling base.RunElement so the returned id can be
            // kept for the fade-out. The same near-zero volume rule as the base applies.
            case PlayMode.SE_LONG_LOOP:
                if (recoveryFlag) return;
                this.play = true;
                float volume = audioVolume;
                //リコール時のボリュームをミュートにしたかった。
                //しかし、0ではアセットの読み込みに失敗するのでほとんど0のミュートとする。
                if (onceFlag)
                {
                    volume = 0.0002f;
                }
                if (audioName.IndexOf("P_") == 0)
                {
                    this.soundID = GoeSoundManager2.Instance.PlayAssetSe(audioName, volume, audioPitch);
                }
                else
                {
                    this.soundID = GoeSoundManager2.Instance.PlayPresetSe(audioName, volume, audioPitch);
                }
                break;
        }
    }

    //------------------------------------------------------------------------------
    private void slotSoundStop(PlayMode play_mode, int sound_id, float sound_stop_fade_time)
    {
        this.play = false;

        switch (play_mode)
        {
            case PlayMode.SE_SHORT_LOOP:
                this.selfEndSkill();
                break;
            case PlayMode.SE_LONG_LOOP:
                this.slotSoundStopBase(sound_id, sound_stop_fade_time);
                this.selfEndSkill();
                break;
            default:
                return;
        }
    }

    //------------------------------------------------------------------------------
    private void slotSoundStopBase(int sound_id, float sound_stop_fade_time)
    {
        if (sound_id < 0)
        {
            return;
        }
        GoeSoundManager2.Instance.Stop(sound_id, sound_stop_fade_time);
    }

    //------------------------------------------------------------------------------
    private void selfEndSkill()
    {
        this.SetEndFlag(true);
        this.runCount = 0;
        this.slotBattleCont = null;
        this.setBc = false;
        if (parentSkill == null)
            return;
        parentSkill.EndSkill();
    }

    //------------------------------------------------------------------------------
    private void setSlotBattleCont()
    {
        // The first slot controller found is kept until the skill ends; a non-slot parent is
        // checked again every frame.
        if (this.setBc)
        {
            return;
        }
        if (this.slotBattleCont != null)
        {
            return;
        }
        NorvaLixController2 bc = this.parentBattleController;
        if (bc == null)
        {
            return;
        }
        BriterenSlotBattleController2 slot_bc = bc as BriterenSlotBattleController2;
        if (slot_bc != null)
        {
            this.slotBattleCont = slot_bc;
            this.setBc = true;
        }
    }
}
