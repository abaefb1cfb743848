/*
 * Routes named events between scripts that never reference each other: listeners register a
 * delegate under a string, and senders invoke every delegate stored under that string at once, one
 * frame later, or after a delay. All listeners live in one dictionary keyed by name, and each
 * value is a List of exactly one delegate type, fixed by the first AddListener for that name until
 * its last listener is removed, which drops the name. Add,
 * Remove and Notify must use the same type arguments as that first registration, otherwise the
 * cast to the list type fails and the call only logs an error. Callers reach the component through
 * GetInstance, so its Awake has to run before any OnEnable that registers a listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServiceMessage : MonoBehaviour {
	/// <summary>
	/// Set in Awake to the most recently awakened instance; GetInstance returns null until then.
	/// </summary>
	static ServiceMessage sInstance = null;
	/// <summary>
	/// Values are stored as object so one dictionary can hold lists of Action, Action&lt;T1&gt; and
	/// so on; the real list type is recovered with an as cast on every access. A name is removed
	/// with its last listener, so the next scene's AddListener fixes its own type, and Notify on
	/// it logs that the name is not found.
	/// </summary>
	Dictionary<string, object> mMapAction = new Dictionary<string, object>();

	public void Awake(){
		sInstance = this;
	}
	public void OnDestroy(){
		sInstance = null;
	}
	/// <summary>
	/// Calls every listener synchronously, in registration order. A name that was never registered
	/// logs an error, so sending an event nobody has subscribed to is reported rather than ignored.
	/// </summary>
	public void Notify(string name){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action> list = objList as List<Action>;
			if (null != list) {
				// The list is enumerated directly, so a handler must not add or remove listeners
				// for this same name while it runs, or the List enumerator throws.
				foreach (Action act in list) {
					act ();
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name);
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}
	/// <summary>
	/// Example: after AddListener&lt;int&gt;("ui_progress_step", f),
	/// Notify&lt;int&gt;("ui_progress_step", 40) calls f(40), while Notify("ui_progress_step")
	/// finds a List&lt;Action&lt;int&gt;&gt;, the as cast to List&lt;Action&gt; yields null, and
	/// only the error is logged.
	/// </summary>
	public void Notify<T1>(string name, T1 param1){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action<T1>> list = objList as List<Action<T1>>;
			if (null != list) {
				foreach (Action<T1> act in list) {
					act (param1);
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) );
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}

	public void Notify<T1, T2>(string name, T1 param1, T2 param2){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action<T1, T2>> list = objList as List<Action<T1, T2>>;
			if (null != list) {
				foreach (Action<T1, T2> act in list) {
					act (param1, param2);
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) + ";  参数2类型:" + typeof(T2));
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}

	public void Notify<T1, T2, T3>(string name, T1 param1, T2 param2, T3 param3){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action<T1, T2, T3>> list = objList as List<Action<T1, T2, T3>>;
			if (null != list) {
				foreach (Action<T1, T2, T3> act in list) {
					act (param1, param2, param3);
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) + ";  参数2类型:" + typeof(T2) + ";  参数3类型:" + typeof(T3));
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}

	public void Notify<T1, T2, T3, T4>(string name, T1 param1, T2 param2, T3 param3, T4 param4){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action<T1, T2, T3, T4>> list = objList as List<Action<T1, T2, T3, T4>>;
			if (null != list) {
				foreach (Action<T1, T2, T3, T4> act in list) {
					act (param1, param2, param3, param4);
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) + ";  参数2类型:" + typeof(T2) + ";  参数3类型:" + typeof(T3) + ";  参数4类型:" + typeof(T4));
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}

	/// <summary>
	/// Starts one coroutine per listener instead of calling now; each waits one frame and then
	/// calls. The delegate is captured when the coroutine starts, so a listener removed after this
	/// call still runs next frame, and the pending calls stop if this component's GameObject is
	/// disabled or destroyed first.
	/// </summary>
	public void AsyncNotify(string name){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action> list = objList as List<Action>;
			if (null != list) {
                foreach (Action act in list) {
					StartCoroutine(AsyncCall(act));
                }
			} else {
				Debug.LogError ("代理转换失败，名称:" + name);
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
    }
	public void AsyncNotify<T1>(string name, T1 param1){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action<T1>> list = objList as List<Action<T1>>;
			if (null != list) {
				foreach (Action<T1> act in list) {
					StartCoroutine(AsyncCall(act, param1));
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) );
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}

	public void AsyncNotify<T1, T2>(string name, T1 param1, T2 param2){
        object objList;
        if (mMapAction.TryGetValue(name, out objList)) {
			List<Action<T1, T2>> list = objList as List<Action<T1, T2>>;
			if (null != list) {
                foreach (Action<T1, T2> act in list) {
					StartCoroutine(AsyncCall(act, param1, param2));
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) + ";  参数2类型:" + typeof(T2));
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}

	public void AsyncNotify<T1, T2, T3>(string name, T1 param1, T2 param2, T3 param3){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action<T1, T2, T3>> list = objList as List<Action<T1, T2, T3>>;
			if (null != list) {
                foreach (Action<T1, T2, T3> act in list) {
					StartCoroutine(AsyncCall(act, param1, param2, param3));
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) + ";  参数2类型:" + typeof(T2) + ";  参数3类型:" + typeof(T3));
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}

	public void AsyncNotify<T1, T2, T3, T4>(string name, T1 param1, T2 param2, T3 param3, T4 param4){
		object objList;
		if (mMapAction.TryGetValue(name, out objList)) {
			List<Action<T1, T2, T3, T4>> list = objList as List<Action<T1, T2, T3, T4>>;
			if (null != list) {
				foreach (Action<T1, T2, T3, T4> act in list) {
					StartCoroutine(AsyncCall(act, param1, param2, param3, param4));
				}
			} else {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) + ";  参数2类型:" + typeof(T2) + ";  参数3类型:" + typeof(T3) + ";  参数4类型:" + typeof(T4));
			}
		} else {
			Debug.LogError ("未找到指定的消息:" + name);
		}
	}

	/// <summary>
	/// Appends without checking for duplicates, so registering the same delegate twice makes it run
	/// twice per Notify. The first call for a name creates the list and thereby fixes the delegate
	/// type for that name; returns false only when the name already holds a list of another type.
	/// </summary>
	public bool AddListener(string name, Action action){
        Debug.Log("添加监听，消息:" + name + ";  回调:" + action);
		object objList;
		List<Action> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name);
				return false;
			}
        } else {
			list = new List<Action> ();
			mMapAction.Add (name, list);
        }
        list.Add(action);
        return true;
    }

	public bool AddListener<T1>(string name, Action<T1> action){
		Debug.Log("添加监听，消息:" + name + ";  回调:" + action);
		object objList;
		List<Action<T1>> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action<T1>>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name);
				return false;
			}
		} else {
			list = new List<Action<T1>> ();
			mMapAction.Add (name, list);
		}
		list.Add(action);
		return true;
	}

	public bool AddListener<T1, T2>(string name, Action<T1, T2> action){
		Debug.Log("添加监听，消息:" + name + ";  回调:" + action);
		object objList;
		List<Action<T1, T2>> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action<T1, T2>>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name);
				return false;
			}
		} else {
			list = new List<Action<T1, T2>> ();
			mMapAction.Add (name, list);
		}
		list.Add(action);
		return true;
	}

	public bool AddListener<T1, T2, T3>(string name, Action<T1, T2, T3> action){
		Debug.Log("添加监听，消息:" + name + ";  回调:" + action);
		object objList;
		List<Action<T1, T2, T3>> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action<T1, T2, T3>>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name);
				return false;
			}
		} else {
			list = new List<Action<T1, T2, T3>> ();
			mMapAction.Add (name, list);
		}
		list.Add(action);
		return true;
	}

	public bool AddListener<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> action){
		Debug.Log("添加监听，消息:" + name + ";  回调:" + action);
		object objList;
		List<Action<T1, T2, T3, T4>> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action<T1, T2, T3, T4>>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name);
				return false;
			}
		} else {
			list = new List<Action<T1, T2, T3, T4>> ();
			mMapAction.Add (name, list);
		}
		list.Add(action);
		return true;
	}

	/// <summary>
	/// Removes only the first entry equal to action under delegate equality (same method, same
	/// target object), so passing the same method group again matches the one added earlier.
	/// Returns false and logs when the name or the delegate is not found.
	/// </summary>
	public bool RemoveListener(string name, Action action){
		object objList;
		List<Action> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name);
				return false;
			}
		} else {
			Debug.LogError ("找不到指定的消息:" + name);
			return false;
		}

		// Stops after one removal, so a delegate added twice needs two calls to be fully removed.
		for (int i = 0; i < list.Count; ++i) {
			if (list [i] == action) {
				list.RemoveAt (i);
				if (0 == list.Count) { mMapAction.Remove (name); }
				return true;
			}
		}
		Debug.LogError ("找不到对应的动作，消息:" + name);
		return false;
	}

	public bool RemoveListener<T1>(string name, Action<T1> action){
		object objList;
		List<Action<T1>> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action<T1>>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1));
				return false;
			}
		} else {
			Debug.LogError ("找不到指定的消息:" + name);
			return false;
		}

		for (int i = 0; i < list.Count; ++i) {
			if (list [i] == action) {
				list.RemoveAt (i);
				if (0 == list.Count) { mMapAction.Remove (name); }
				return true;
			}
		}
		Debug.LogError ("找不到对应的动作，消息:" + name);
		return false;
	}

	public bool RemoveListener<T1, T2>(string name, Action<T1, T2> action){
		object objList;
		List<Action<T1, T2>> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action<T1, T2>>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) + ";  参数2类型:" + typeof(T2));
				return false;
			}
		} else {
			Debug.LogError ("找不到指定的消息:" + name);
			return false;
		}

		for (int i = 0; i < list.Count; ++i) {
			if (list [i] == action) {
				list.RemoveAt (i);
				if (0 == list.Count) { mMapAction.Remove (name); }
				return true;
			}
		}
		Debug.LogError ("找不到对应的动作，消息:" + name);
		return false;
	}

	public bool RemoveListener<T1, T2, T3>(string name, Action<T1, T2, T3> action){
		object objList;
		List<Action<T1, T2, T3>> list;
		if (mMapAction.TryGetValue (name, out objList)) {
			list = objList as List<Action<T1, T2, T3>>;
			if (null == list) {
				Debug.LogError ("代理转换失败，名称:" + name + ";  参数1类型:" + typeof(T1) + ";  参数2类型:" + typeof(T2) + ";  参数3类型:" + typeof(T3));
				return false;
			}
		} else {
			Debug.LogError ("找不到指定的消息:" + name);
			return false;
		}

		for (int i = 0; i < list.Count; ++i) {
			if (list [i] == action) {
				list.RemoveAt (i);
				if (0 == list.Count) { mMapAction.Remove (name); }
				return true;
			}
		}
		Debug.LogError ("找不到对应的动作，消息:" + name);
		return false;
	}

	/// <summary>
	/// Returns null before any instance has run Awake, so scripts that register in OnEnable rely on
	/// this component waking up first.
	/// </summary>
	public static ServiceMessage GetInstance(){
		return sInstance;
    }

	/// <summary>
	/// Calls action with the four arguments after time seconds, without involving the named-message
	/// dictionary. WaitForSeconds counts scaled game time, so a Time.timeScale of 0 holds the call
	/// back.
	/// </summary>
	public void OnDelay<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, float time, T1 param1, T2 param2, T3 param3, T4 param4){
		StartCoroutine (DelayCall (action, time, param1, param2, param3, param4));
	}
	IEnumerator DelayCall<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, float time, T1 param1, T2 param2, T3 param3, T4 param4){
		yield return new WaitForSeconds (time);
		action (param1, param2, param3, param4);
	}

	public void OnDelay<T1, T2>(Action<T1, T2> action, float time, T1 param1, T2 param2){
		StartCoroutine (DelayCall (action, time, param1, param2));
	}
	IEnumerator DelayCall<T1, T2>(Action<T1, T2> action, float time, T1 param1, T2 param2){
		yield return new WaitForSeconds (time);
		action (param1, param2);
	}

	/// <summary>
	/// yield return null resumes the coroutine on the next frame, which is the whole delay that
	/// AsyncNotify adds.
	/// </summary>
	IEnumerator AsyncCall(Action action){
		yield return null;
		action ();
	}
	IEnumerator AsyncCall<T1>(Action<T1> action, T1 param1){
		yield return null;
		action (param1);
	}
	IEnumerator AsyncCall<T1, T2>(Action<T1, T2> action, T1 param1, T2 param2){
		yield return null;
		action (param1, param2);
	}
	IEnumerator AsyncCall<T1, T2, T3>(Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3){
		yield return null;
		action (param1, param2, param3);
	}
	IEnumerator AsyncCall<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 param1, T2 param2, T3 param3, T4 param4){
		yield return null;
		action (param1, param2, param3, param4);
	}
}
