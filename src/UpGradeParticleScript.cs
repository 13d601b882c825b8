/*
 * Runs a callback when its particle system stops and then hides the object. isPlay marks whether a
 * callback is waiting.
 */
using UnityEngine;

public class UpGradeParticleScript : MonoBehaviour
{
	private System.Action callBack;
	public bool isPlay = false;
	
	
	void Start () {
		var main = GetComponent<ParticleSystem>().main;
		main.stopAction = ParticleSystemStopAction.Callback;
		isPlay = false;
	}

	public void SetCallBack(System.Action cb)
	{
		callBack = cb;
		isPlay = true;
	}
	
	void OnParticleSystemStopped()
	{
		// Without a callback the object stays active and isPlay is left unchanged.
		if (callBack != null)
		{
			callBack.Invoke();
			isPlay = false;
			transform.gameObject.SetActive(false);
		}
	}
}
