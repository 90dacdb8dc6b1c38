/*
 * Sends all listed animations to the same numbered entry: Init plays id 0, Play id 1, Stop id 2
 * and GetNumber id 3.
 */
using UnityEngine;

public class GoeCasinoFreeGameMask : MonoBehaviour {

	public GoeCasinoAnimation[] animations;
	
	public void Init()
	{
		for (int i = 0; i < animations.Length; i++)
            animations[i].Play(0);
	}

	public void Play()
	{
		for (int i = 0; i < animations.Length; i++)
            animations[i].Play(1);
	}
	
	public void Stop()
	{
		for (int i = 0; i < animations.Length; i++)
            animations[i].Play(2);
	}
	
	public void GetNumber()
	{
		for (int i = 0; i < animations.Length; i++)
            animations[i].Play(3);
	}
}
