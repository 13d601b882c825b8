/*
 * Sets its particle system's stop action to Callback so that Unity calls OnParticleSystemStopped,
 * which runs the stored callback and then hides the object.
 */
using UnityEngine;

public class FireworksParticle : MonoBehaviour
{
	private System.Action callBack;
	
	void Start () {
		var main = GetComponent<ParticleSystem>().main;
		main.stopAction = ParticleSystemStopAction.Callback;
	}

	public void SetCallBack(System.Action cb)
	{
		callBack = cb;
	}
	
	void OnParticleSystemStopped()
	{
		if (callBack != null)
		{
			callBack.Invoke();
		}
		transform.gameObject.SetActive(false);
	}
}
