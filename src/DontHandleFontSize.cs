using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Marker component with no behaviour of its own.
/// </summary>
public class DontHandleFontSize : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
