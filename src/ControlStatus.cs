/*
 * Describes one state of a kitchen control and drives what happens when that state is entered and
 * left. Init binds the owning KitchenControl and resolves the needed food list for the selected
 * chapter, and CanAth and MatchId test ingredient ids against that list. Enter starts the cells,
 * sound, animation, alpha fades and child timing, and Pause, Resume and Leave act on the sound and
 * fades that Enter started. Init must therefore run before Enter or any of the food lookups.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ControlStatus
{
	public int stateId;
	public int needId;

	public StateType stateType;

	public int nextStatus;

	public int audioId;

	public List<AlphaTransition> alphaTransitions;

	public List<StatusCell> status;

	public List<ChildStatus> childStatus;

	/// <summary>
	/// Owning control, set only by the first Init call; later calls keep the first control.
	/// </summary>
	KitchenControl control;

	/// <summary>
	/// Ingredient ids from the need config, or null when needId is zero or negative or the config
	/// is missing; in that case needId itself is the single food.
	/// </summary>
	int[] needFoods;

	/// <summary>
	/// Sound started by Enter, then paused, resumed and stopped by the other calls.
	/// </summary>
	AudioSource curSource;

	public void Init(KitchenControl kitchen)
	{
		if (control == null)
		{
			control = kitchen;
		}
		// Cleared on each call so that a new chapter or needId is looked up fresh.
		needFoods = null;
		if (needId > 0)
		{
			NeedConf need = Singleton<ChapterConfigHepler>.Instance.GetNeed(Singleton<MissionComponent>.Instance.SelectChapter, needId);
			if (need != null)
			{
				needFoods = need.foods;
			}
		}
	}

	/// <summary>
	/// True only when adding addId completes the recipe exactly: addId must be new, the total count
	/// must equal the recipe length, every current id must be in the recipe and addId must be too.
	/// Example: needFoods {5,7,9}, curIds {5,7}, addId 9 gives 3 == 3, matched 2, hasAddId true, so
	/// true; curIds {5,8} gives matched 1 and false.
	/// </summary>
	public bool CanAth(List<int> curIds, int addId)
	{
		if (curIds.Contains(addId))
		{
			return false;
		}
		if (needFoods == null)
		{
			// Without a recipe, only the single needed id is accepted.
			return needId == addId;
		}
		if (curIds.Count + 1 != needFoods.Length)
		{
			return false;
		}
		bool hasAddId = false;
		int matched = 0;
		for (int i = 0; i < needFoods.Length; i++)
		{
			if (needFoods[i] == addId)
			{
				hasAddId = true;
			}
			for (int j = 0; j < curIds.Count; j++)
			{
				if (curIds[j] == needFoods[i])
				{
					matched++;
				}
			}
		}
		if (matched != curIds.Count)
		{
			return false;
		}
		return hasAddId;
	}

	public bool MatchId(int id)
	{
		// Accepts the need id or the recipe's first food, which is the same id GetFoodId reports.
		return id == needId || (needFoods != null && id == needFoods[0]);
	}

	public ControlStatus Enter()
	{
		if (status != null)
		{
			int count = status.Count;
			for (int i = 0; i < count; i++)
			{
				// Cells are entered even when the control is in its need state; everything below
				// is skipped in that state.
				status[i].Enter(control);
			}
		}
		if (!control.IsNeed)
		{
			if (audioId != 0)
			{
				curSource = SingletonMono<SoundMgr>.Instance.PlaySound(audioId);
			}
			control.PlayStatusAni(this);
			if (alphaTransitions != null)
			{
				foreach (AlphaTransition alphaTransition in alphaTransitions)
				{
					float makeTime = control.GetMakeTime();
					// While guide 1 is unfinished and guide model 2 names the selected mission in
					// param[1], or the same holds for guide 22 and model 22, the fades run with a
					// make time of 1.
					if (!Singleton<GuideComponent>.Instance.Complated(1) && Singleton<GuideConfMgr>.Instance.GetModel(2).param[1].ToString() == Singleton<MissionComponent>.Instance.SelectMission.ToString())
					{
						makeTime = 1f;
					}
					if (!Singleton<GuideComponent>.Instance.Complated(22) && Singleton<GuideConfMgr>.Instance.GetModel(22).param[1].ToString() == Singleton<MissionComponent>.Instance.SelectMission.ToString())
					{
						makeTime = 1f;
					}
					alphaTransition.Start(makeTime);
				}
			}
			if (childStatus != null)
			{
				for (int j = 0; j < childStatus.Count; j++)
				{
					control.MakeProgress.AddMakeTimeChange(this.childStatus[j].atchTime, this.childStatus[j].cells);
				}
			}
		}
		// Returns itself so the caller can keep the entered state.
		return this;
	}

	public int GetGold()
	{
		int gold = 0;
		// Sums the kitchen gold of every recipe food, so a recipe is required here because
		// needFoods is indexed directly.
		for (int i = 0; i < needFoods.Length; i++)
		{
			gold += Singleton<KitchenComponent>.Instance.GetKitchenGold(needFoods[i]);
		}
		return gold;
	}

	public float GetBadTime()
	{
		return Singleton<ChapterConfigHepler>.Instance.GetKitchen(Singleton<MissionComponent>.Instance.SelectChapter, GetFoodId()).badTime;
	}

	public float GetMakeTime()
	{
		int chapter = Singleton<MissionComponent>.Instance.SelectChapter;
		int foodId = GetFoodId();
		KitchenConf kitchen = Singleton<ChapterConfigHepler>.Instance.GetKitchen(chapter, foodId);
		if (kitchen != null)
		{
			// A variant id redirects to another kitchen config, whose id and times are used
			// instead.
			if (kitchen.variant > 0)
			{
				kitchen = Singleton<ChapterConfigHepler>.Instance.GetKitchen(chapter, kitchen.variant);
			}
			if (kitchen != null)
			{
				int kitchenLevel = Singleton<KitchenComponent>.Instance.GetKitchenLevel(chapter, kitchen.id);
				// The level indexes a three-entry table, so it must be 1 to 3; a table of any
				// other shape yields 0.
				if (kitchen.makeTime != null && kitchen.makeTime.Length == 3)
				{
					return kitchen.makeTime[kitchenLevel - 1];
				}
			}
		}
		return 0f;
	}

	public int GetFoodId()
	{
		if (needFoods != null)
		{
			return needFoods[0];
		}
		return needId;
	}

	public void Leave()
	{
		// Stops the sound and fades that Enter started; the cells are not touched.
		SingletonMono<SoundMgr>.Instance.StopSoundBySource(curSource, 0f);
		if (alphaTransitions != null)
		{
			foreach (AlphaTransition alphaTransition in alphaTransitions)
			{
				alphaTransition.Stop();
			}
		}
	}

	public void Pause()
	{
		if (alphaTransitions != null)
		{
			foreach (AlphaTransition alphaTransition in alphaTransitions)
			{
				alphaTransition.Pause();
			}
		}
		if (curSource != null)
		{
			curSource.Pause();
		}
	}

	public void Resume()
	{
		if (alphaTransitions != null)
		{
			foreach (AlphaTransition alphaTransition in alphaTransitions)
			{
				alphaTransition.Resume();
			}
		}
		if (curSource != null)
		{
			curSource.UnPause();
		}
	}
}
