/*
 * Turns kitchen state changes into Animator triggers and also drives a legacy Animation on the
 * same object. Ordinary controls fire the state trigger directly. AutoFood controls tag the
 * trigger with a suffix and hand it to their first target. AutoFoodMachine objects queue Make
 * triggers until an animation event reports that the current one has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class KitchenAniCtr : MonoBehaviour
{
	private const string StartAni = "Start";
	private const string MakeAni = "Make";
	private const string ComplateAni = "Complate";
	private const string BadAni = "Bad";

	Animation defaultAni;

	Animator statusAni;

	KitchenControl kitchenControl;

	/// <summary>
	/// Queue of waiting Make triggers; it is created only for AutoFoodMachine, so the queueing
	/// methods need that control type.
	/// </summary>
	List<string> delayAniName;

	/// <summary>
	/// Last tagged trigger played, or null when idle.
	/// </summary>
	string playingAniName;

	private float curSpeed;

	void Awake ()
	{
		statusAni = GetComponent<Animator>();
		defaultAni = GetComponent<Animation>();
		kitchenControl = GetComponent<KitchenControl>();
		if (kitchenControl.controlType == ControlType.AutoFoodMachine)
		{
			delayAniName = new List<string>();
		}
	}

	void OnDestroy()
	{
		delayAniName = null;
		playingAniName = null;
	}

	public void OnEnterStatus(ControlStatus status)
	{
		string aniName = "";
		switch (status.stateType)
		{
			case StateType.Start:
				aniName = StartAni;
				break;
			case StateType.Make:
				aniName = MakeAni;
				break;
			case StateType.Complate:
				aniName = ComplateAni;
				break;
			case StateType.Bad:
				aniName = BadAni;
				break;
		}
		if (kitchenControl.controlType == ControlType.AutoFood)
		{
			KitchenControl control = kitchenControl.targetControl[0];
			// The suffix is the second underscore part of this object's name; for example, object
			// Oven_2 in the Make state sends Make_2.
			string[] nameList = name.Split('_');
			aniName += "_" + nameList[1];
			control.AddDelayTrigger(aniName);
		}
		else
		{
			PlayAnimator(aniName);
		}
	}

	public void PlayAnimator(string aniName)
	{
		if (statusAni != null)
		{
			statusAni.SetTrigger(aniName);	
		}
	}

	public void ResetTrigger(string name)
	{
		if (statusAni != null)
		{
			statusAni.ResetTrigger(name);	
		}
	}

	public void AddDelayTrigger(string name)
	{
		if (statusAni != null)
		{
			string[] nameList = name.Split('_');
			if (nameList[0] == MakeAni)
			{
				// A Make plays at once when idle or after a Complate; otherwise it waits for
				// OnMakePlayEnd.
				if (string.IsNullOrEmpty(playingAniName) || playingAniName.Contains(ComplateAni))
				{
					PlayAnimator(name);
					playingAniName = name;
				}
				else
				{
					delayAniName.Add(name);
				}
			}
			else if(nameList[0] == ComplateAni)
			{
				// Complate fires the untagged trigger only when nothing is queued and the animator
				// is either idle or finishing the same suffix.
				if (delayAniName.Count <= 0 && (string.IsNullOrEmpty(playingAniName) || playingAniName.Contains(nameList[1])))
				{
					PlayAnimator(ComplateAni);
					playingAniName = name;
				}
			}
			else if(nameList[0] == StartAni)
			{
				// Start returns to idle only for the suffix that is currently playing.
				if (!string.IsNullOrEmpty(playingAniName) && playingAniName.Contains(nameList[1]))
				{
					PlayAnimator(StartAni);
					playingAniName = null;
				}
			}
		}
	}

	/// <summary>
	/// Animation event that plays the oldest queued Make, first in first out.
	/// </summary>
	void OnMakePlayEnd(AnimationEvent evt)
	{
		if (delayAniName.Count > 0)
		{
			PlayAnimator(delayAniName[0]);
			playingAniName = delayAniName[0];
			delayAniName.RemoveAt(0);
		}
	}

	public void PlayAnimation (string name)
	{
		if (defaultAni != null)
		{

			if(string.IsNullOrEmpty(name))
			{
				defaultAni.Play();
			}
			else
			{
				defaultAni.Play(name);
			}
		}
	}

	public void StopAnimation ()
	{
		if (defaultAni != null)
		{
			defaultAni.Stop();
		}
	}

	public void PauseAni()
	{
		if (statusAni != null)
		{
			// Speed is saved so that ResumeAni restores it rather than assuming 1.
			curSpeed = statusAni.speed;
			statusAni.speed = 0;
		}

		if (defaultAni != null)
		{
			defaultAni.Stop();
		}
	}

	public void ResumeAni()
	{
		if (statusAni != null)
		{
			statusAni.speed = curSpeed;
		}

		if (defaultAni != null)
		{
			// Play without a name restarts the default clip, since Stop rewound it.
			defaultAni.Play();
		}
	}
}
