using UnityEngine;

public class GUIBlinker : MonoBehaviour {
	
	public float showDelay;
	public float hideDelay;
	private bool alwaysHidden;
	private bool visible;
	
	void Start(){
		visible = false;
		SetAlwaysHidden(true);
	}
	
	void Update(){
	}
	
	/// <summary>
	/// Hiding clears the text now; unhiding shows it and schedules the next toggle after showDelay.
	/// </summary>
	public void SetAlwaysHidden(bool value){
		alwaysHidden = value;
		visible = !value;
		UpdateLabelText();
		if(!alwaysHidden){
			Invoke("Blink", showDelay);
		}
	}
	
	/// <summary>
	/// Reschedules itself until alwaysHidden is set. The delay is chosen by whether the text is
	/// shown.
	/// </summary>
	private void Blink(){
		if(!alwaysHidden){
			visible = !visible;
			UpdateLabelText();
			if(visible){
				Invoke("Blink", showDelay);
			}else{
				Invoke("Blink", hideDelay);
			} 
		}
	}

	private void UpdateLabelText() {
		this.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(visible ? "مراجعة" : "");
	}
}
