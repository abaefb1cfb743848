using UnityEngine;

public class ModuleSingleton : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	    DontDestroyOnLoad(this);
	}
}
