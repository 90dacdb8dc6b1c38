/*
 * Moves a platform up or down to a new height on each gimmick turn, carrying the objects that rest
 * on it and an optional player setting transform. WaitForUpdatingByGimmickTurn picks the target
 * height through getNextPositionY, sets the direction and polls until FixedUpdate finishes the
 * move. FixedUpdate speeds the platform up by Acceleration each step until it is past half the
 * distance, then slows it down, and applies the same step to each attached non-kinematic rigidbody
 * and to the player setting. Collisions keep a contact count per rigidbody, and Resume and
 * Recovery save and restore the player setting's height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class GoePotGimmick : GoeGimmickBattleController2
{
    public enum MoveTypes
    {
        Loop = 0,
        Clamp,
        Random1,
        Random2,
        None = 100,
    }
    private enum ModeTypes
    {
        None = 0,
        UP,
        DOWN,
    }

    public float[] YPositionVariations;
    /// <summary>
    /// With None, getNextPositionY returns the current height, so turns produce no movement.
    /// </summary>
    public MoveTypes MoveType = MoveTypes.None;
    public float Acceleration = 0.008f;

    /// <summary>
    /// Index of the last height used by Loop and Clamp; because it starts at 0, the first move goes
    /// to index 1.
    /// </summary>
    int mIndexPositionVariation;
    int mPrevIndexPositionVariation;
    ModeTypes mModeType;
    float mNextPositionY;
    /// <summary>
    /// float.MaxValue marks that Random2 has not picked a height yet.
    /// </summary>
    float mPrevYPosition = float.MaxValue;
    Transform mTransform;
    /// <summary>
    /// Contact count per rigidbody, since a body with several colliders gets one enter and one exit
    /// for each collider.
    /// </summary>
    Dictionary<Rigidbody, int> mAttachedObjects = new Dictionary<Rigidbody, int>();

    // プレーヤー設置位置変更
    public GameObject AttachedPlayerSetting;
    Transform mTransformPlayerSetting;

    //動的な挙動させるために追加
    private float mSpeed;
    private float mHalfDistance;
    Vector3 mMoveValue = new Vector3();
    Vector3 mStartPosition = new Vector3();
    List<float> mPositions = new List<float>();
    List<int> mIndexs = new List<int>();

    protected override void Awake()
    {
        base.Awake();

        this.mTransform = this.transform;

        if (this.AttachedPlayerSetting != null)
        {
            this.mTransformPlayerSetting = this.AttachedPlayerSetting.transform;
        }
    }

    public override void ResetData()
    {
        base.ResetData();

        SetMuteki(true);
    }

    public override IEnumerator WaitForUpdatingByGimmickTurn()
    {
        mNextPositionY = getNextPositionY();

        // Half the travel distance is where FixedUpdate switches from speeding up to slowing down.
        mHalfDistance = Mathf.Abs(mTransform.position.y - mNextPositionY) / 2;
        mStartPosition.Set(mTransform.position.x, mTransform.position.y, mTransform.position.z);

        if (mNextPositionY > this.mTransform.position.y)
        {
            mModeType = ModeTypes.UP;
        }
        else if (mNextPositionY < mTransform.position.y)
        {
            mModeType = ModeTypes.DOWN;
        }
        else
        {
            mModeType = ModeTypes.None;
        }

        // The do-while waits at least 0.5 s even when there is no move, and then checks again
        // every 0.5 s.
        do
        {
            yield return new WaitForSeconds(0.5f);
        } while (mModeType != ModeTypes.None);
        yield break;
    }

    void FixedUpdate()
    {
        if (mModeType == ModeTypes.UP)
        {
            // Past the halfway point, speed drops by Acceleration each step but never below
            // Acceleration, so the platform keeps rising until it reaches the target. Example:
            // with Acceleration 0.008, a speed of 0.012 is not reduced, because 0.004 would fall
            // below 0.008.
            if (mHalfDistance < Mathf.Abs(mStartPosition.y - mTransform.position.y))
            {
                if (mSpeed - this.Acceleration >= this.Acceleration)
                {
                    mSpeed -= this.Acceleration;
                }
            }
            else
            {
                mSpeed += this.Acceleration;
            }

            mMoveValue.Set(0, mSpeed, 0);
            mTransform.position += mMoveValue;

            // The position is not snapped to the target, so the platform can stop slightly beyond
            // it.
            if (mTransform.position.y >= this.mNextPositionY)
            {
                endProcess();
            }

            // Attached objects move by the same step as the platform, including the final step.
            this.TranslateAttachedObjects(this.mMoveValue);
            this.TranslateAttachedPlayerSetting(this.mMoveValue);
        }
        else if (mModeType == ModeTypes.DOWN)
        {
            if (mHalfDistance < Mathf.Abs(mStartPosition.y - mTransform.position.y))
            {
                // Mirrors the upward case with negative speed: the downward speed never shrinks
                // below Acceleration in size.
                if (mSpeed + this.Acceleration <= -this.Acceleration)
                {
                    mSpeed += this.Acceleration;
                }
            }
            else
            {
                mSpeed -= this.Acceleration;
            }

            mMoveValue.Set(0, mSpeed, 0);
            mTransform.position += mMoveValue;

            if (mTransform.position.y <= this.mNextPositionY)
            {
                endProcess();
            }

            this.TranslateAttachedObjects(this.mMoveValue);
            this.TranslateAttachedPlayerSetting(this.mMoveValue);
        }
    }

    /// <summary>
    /// Clears the movement state so the next turn starts from rest.
    /// </summary>
    void endProcess()
    {
        mModeType = ModeTypes.None;
        mSpeed = 0;
        mStartPosition.Set(0, 0, 0);
        mHalfDistance = 0;
    }

    float getNextPositionY()
    {
        if (null != YPositionVariations && YPositionVariations.Length > 0)
        {
            int ii = 0;
            switch (MoveType)
            {
                case MoveTypes.Loop:
                    // Advances before reading and wraps to 0; with three heights the sequence is
                    // index 1, 2, 0, 1.
                    this.mIndexPositionVariation++;
                    if (this.mIndexPositionVariation >= this.YPositionVariations.Length)
                        this.mIndexPositionVariation = 0;
                    return YPositionVariations[mIndexPositionVariation];

                case MoveTypes.Clamp:
                    // Advances to the last height and then keeps returning it.
                    if (mIndexPositionVariation < (YPositionVariations.Length - 1))
                    {
                        mIndexPositionVariation++;
                    }
                    return YPositionVariations[mIndexPositionVariation];

                case MoveTypes.Random1:
                    // Needs at least two heights; otherwise it breaks out and the current height
                    // is returned.
                    if (YPositionVariations.Length < 2) break;
                    mIndexs.Clear();
                    for (int i = 0; i < YPositionVariations.Length; i++)
                    {
                        // Any index except the previous pick is allowed; because the previous pick
                        // starts at 0, the first pick never uses index 0.
                        if (mPrevIndexPositionVariation == i) continue;
                        mIndexs.Add(i);
                    }
                    ii = Random.Range(0, mIndexs.Count);
                    mPrevIndexPositionVariation = mIndexs[ii];
                    return YPositionVariations[mIndexs[ii]];

                case MoveTypes.Random2:
                    // A bag that is refilled only when empty and then drawn from without
                    // replacement, so every eligible height is used once before the next refill.
                    // The first fill skips index 0, and later fills skip every height equal to the
                    // one just used, so a refill never repeats it immediately.
                    if (mPositions.Count <= 0)
                    {
                        for (int i = 0; i < YPositionVariations.Length; i++)
                        {
                            // 最初の値だった時
                            if (mPrevYPosition == float.MaxValue && i == 0) continue;
                            // 前回と同じ値だった時
                            if (mPrevYPosition == YPositionVariations[i]) continue;
                            mPositions.Add(YPositionVariations[i]);
                        }
                    }
                    // The bag can stay empty, for example when the only height equals the last
                    // pick; then the current height is returned.
                    if (mPositions.Count <= 0) break;
                    ii = Random.Range(0, mPositions.Count);
                    mPrevYPosition = mPositions[ii];
                    // Remove drops only the first equal entry, so repeated heights in the array
                    // stay in the bag.
                    mPositions.Remove(mPrevYPosition);
                    return mPrevYPosition;
                default:
                    break;
            }
        }
        return mTransform.position.y;
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        // Only contacts with a rigidbody are counted.
        if (null != collision.rigidbody)
        {
            if (this.mAttachedObjects.ContainsKey(collision.rigidbody))
            {
                this.mAttachedObjects[collision.rigidbody]++;
            }
            else
            {
                this.mAttachedObjects.Add(collision.rigidbody, 1);
            }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (null != collision.rigidbody)
        {
            if (this.mAttachedObjects.ContainsKey(collision.rigidbody))
            {
                this.mAttachedObjects[collision.rigidbody]--;

                // The entry is removed when its count drops to 0, so the body stops being carried.
                if (0 >= this.mAttachedObjects[collision.rigidbody])
                {
                    this.mAttachedObjects.Remove(collision.rigidbody);
                }
            }
        }
    }

    void TranslateAttachedObjects(Vector3 vec3)
    {
        foreach (var pro in this.mAttachedObjects.Keys)
        {
            // Kinematic bodies are skipped, and the null check also passes over rigidbodies that
            // Unity has destroyed.
            if (null != pro && pro.isKinematic == false)
            {
                pro.transform.position += vec3;
            }
        }
    }

    void TranslateAttachedPlayerSetting(Vector3 vec3)
    {
        if (null != this.mTransformPlayerSetting)
        {
            this.mTransformPlayerSetting.position += vec3;
        }
    }


    public override void Resume(string key)
    {
        base.Resume(key);

        if (null != this.mTransformPlayerSetting)
        {
            // Only the player setting's Y is saved, under the key with player_setting_y appended;
            // Recovery restores that Y and keeps the current X and Z.
            NorvaLixResume.Instance.SetFloat(key + "player_setting_y", this.mTransformPlayerSetting.position.y);
        }
    }


    public override void Recovery(string key)
    {
        base.Recovery(key);

        if (null != this.mTransformPlayerSetting)
        {
            this.mTransformPlayerSetting.position = new Vector3(this.mTransformPlayerSetting.position.x,
                                                                NorvaLixResume.Instance.GetFloat(key + "player_setting_y"),
                                                                this.mTransformPlayerSetting.position.z);
        }
    }
}
