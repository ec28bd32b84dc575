using System;
using UnityEngine;
using UnityEngine.Events;
using Warrior;

/// <summary>
/// Bridge to the billing SDK. Payments and the exit dialog answer later through Unity messages
/// to this object; a message carries an EBillingResult name ("SUCCESS", "FAILED", ...).
/// </summary>
public class BillingAndroidDelegator : MonoBehaviour {

	static BillingAndroidDelegator _instance;

	UnityAction<EBillingResult> _billingCallback;
	UnityAction _exitCanceledCallback;

	public static BillingAndroidDelegator CreateInstance(GameObject go)
	{
		_instance = go.AddComponent<BillingAndroidDelegator> ();
		UnipayAndroid.Instance.InitializeApp ();
		return _instance;
	}

	public static BillingAndroidDelegator GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// Only the latest payment's callback is kept; it runs once, when the SDK's answer arrives.
	/// The item name is for the SDK's own dialog, which this SDK does not take.
	/// </summary>
	public void Billing(string code, UnityAction<EBillingResult> callback, string itemName)
	{
		_billingCallback = callback;
		UnipayAndroid.Instance.DoBilling (code, gameObject.name, "OnBillingDone");
	}

	/// <summary>
	/// Opens the SDK's exit dialog and returns whether there is one; onCancel runs when the player
	/// dismisses it and stays in the game.
	/// </summary>
	public bool ExistWithUI(UnityAction onCancel)
	{
		if (!UnipayAndroid.Instance.HasExitUI ()) {
			return false;
		}
		_exitCanceledCallback = onCancel;
		UnipayAndroid.Instance.ExitWithUI (gameObject.name, "OnExitDone");
		return true;
	}

	public static bool HasShowMoreGame()
	{
		return UnipayAndroid.Instance.HasMoreGames ();
	}

	public void ShowMoreGames()
	{
		UnipayAndroid.Instance.ShowMoreGames ();
	}

	/// <summary>
	/// Text that names no EBillingResult counts as FAILED.
	/// </summary>
	void OnBillingDone(string result)
	{
		EBillingResult ret;
		if (!Enum.TryParse (result, true, out ret) || !Enum.IsDefined (typeof(EBillingResult), ret)) {
			ret = EBillingResult.FAILED;
		}
		if (_billingCallback != null) {
			UnityAction<EBillingResult> callback = _billingCallback;
			_billingCallback = null;
			callback (ret);
		}
	}

	/// <summary>
	/// "CANCELLED" means the dialog was dismissed; on any other answer the SDK closes the app.
	/// </summary>
	void OnExitDone(string result)
	{
		if (result == "CANCELLED" && _exitCanceledCallback != null) {
			UnityAction callback = _exitCanceledCallback;
			_exitCanceledCallback = null;
			callback ();
		}
	}
}
