/*
 * Singleton bridge for reward-video requests. CheckVideoReady answers its callback at once with
 * false and OpenVideo with true. The string-result handlers turn the result into a success flag,
 * pass it to the stored callback, then clear it so each callback fires once.
 */
using UnityEngine;
using UnityEngine.Events;
using Digger;

public class QuabeNoDelegator : MonoSingleton<QuabeNoDelegator> {

	//请使用自己的appKey.以及支付所需的账户信息。
	public string appKey;
	public string appSecurit;

	UnityAction<bool> _checkReadyCallback;
	UnityAction<bool> _playFinishedCallback;

	AndroidJavaClass klass;

	public void Init()
	{
	}

	public void Uninit()
	{
	}

	public void CheckVideoReady(UnityAction<bool> callback)
	{
		callback (false);
	}

	public void OpenVideo(UnityAction<bool> callback)
	{
		callback (true);
	}

	void OnPlayVideoDone(string result)
	{
		bool ret = result == "1";
		if (_playFinishedCallback != null) {
			_playFinishedCallback (ret);
			_playFinishedCallback = null;
		}
	}

	void OnCheckVideoDone(string result)
	{
		// Only the first '|'-separated field decides readiness, and "1" means ready.
		string[] ret=result.Split ('|');
		if (ret [0] == "1") {
			if (_checkReadyCallback != null) {
				_checkReadyCallback (true);
			}
		} else {
			if (_checkReadyCallback != null) {
				_checkReadyCallback.Invoke (false);
			}
		}
		_checkReadyCallback = null;
	}

}
