/*
 * Delays the start of the object's legacy Animation, can pick a random clip, randomizes playback
 * speed and can raise start and end events. Start either plays at once or holds the first frame at
 * speed zero while Update counts _delay down. StartAnim then plays, sets the speed and disables
 * the component so Update stops running.
 */
using UnityEngine;
using System;

public class AnimControl : MonoBehaviour
{
	public float delay;
	float _delay;
	public float speedRandom;
	public float speed = 1;
	public bool ignorePause = true;
	public bool _FireEvents = false;
	public bool _CanFastForward = true;
	public AnimationClip[] _RandomAnimClips;

	public event Action EventEndAnimation;
	public event Action EventStartAnimation;
	
	void Awake () 
	{
		// Turned off so nothing plays before Start or StartAnim has chosen the clip.
		animation.playAutomatically = false;
	}

	void Start ()
	{
		_delay = delay;

		if(_RandomAnimClips != null && _RandomAnimClips.Length > 0)
		{
			// The integer overload excludes the upper bound, so any index from 0 to Length-1 can
			// be chosen.
			int nClip = UnityEngine.Random.Range(0, _RandomAnimClips.Length);
			animation.clip = _RandomAnimClips[nClip];
		}

		if(_delay > 0)
		{
			// Speed zero plus Sample poses the first frame while the delay runs.
			SetSpeed(0);
			animation.Play(PlayMode.StopAll);
			animation.Sample();
		}
		else
		{
			StartAnim();
		}
	}
	
	void Update ()
	{
		if(_delay > 0)
		{
			// The countdown holds while the stage is not started, unless ignorePause is set.
			if(ignorePause || Stage.singleton.isStarted())
			{
				_delay -= Time.deltaTime;
				
				if(_delay <= 0)
				{
					StartAnim();
				}
			}
		}
	}
	
	public void SetSpeed(float s)
	{
		foreach( AnimationState state in animation ) //set the speed on all animations, later we need to animations coming from scripts
		{//also make sure the animation starts normally from the beginning. We also do not want to start from a different frame when calling animation.play()
			// Resetting normalizedTime means the SetSpeed call after Play in StartAnim restarts
			// every state from frame 0.
			state.normalizedTime = 0;
			state.speed = s;
		}
	}
	
	private void StartAnim()
	{
		if(animation)
		{
			animation.Play();
			// Example: speed 1 and speedRandom 0.2 give a speed between 0.8 and 1.2.
			SetSpeed(speed+ UnityEngine.Random.Range(-speedRandom,speedRandom));
			enabled =false;

			if(_FireEvents)
			{
				if(EventStartAnimation != null)
				{
					EventStartAnimation();
				}

				Invoke("EvEndAnimation", animation.clip.length / speed);
			}
		}
	}

	public void FastForward(float fFastForwardSpeed)
	{
		if(_CanFastForward)
		{
			delay = 0f;
			// A tiny positive remainder makes the next Update start the animation if it is still
			// waiting.
			_delay = 0.0001f;
			speed *= fFastForwardSpeed;
		
			if(animation && animation.isPlaying)
			{
				animation[animation.clip.name].speed = speed;

				CancelInvoke("EvEndAnimation");
				// Example: a 3 s clip at time 1 with speed 2 moves the end event to 1 s from now.
				Invoke("EvEndAnimation", (animation.clip.length - animation[animation.clip.name].time) / speed);
			}
		}
	}

	private void EvEndAnimation()
	{
		if(EventEndAnimation != null)
		{
			EventEndAnimation();
		}
	}

	public void StopAnimation()
	{
		if(animation)
		{
			CancelInvoke("EvEndAnimation");

			enabled = false;
			animation.Stop();
		}
	}

}
