/*
 * Defines the payload handed to hit callbacks and a base controller whose effectHit does nothing
 * unless overridden.
 */
using UnityEngine;


public struct ST_BATTLE_RESULT_EFFECT_HIT_DATA
{
	public int data1;
	public bool data2;
	public ST_BATTLE_RESULT_EFFECT_HIT_DATA(int data1_ , bool data2_)
	{
		data1 = data1_;
		data2 = data2_;
	}
}

public abstract class GoeResultController : MonoBehaviour 
{
	virtual public void effectHit(ST_BATTLE_RESULT_EFFECT_HIT_DATA receiveData)
	{
	}
}
