using UnityEngine;
using UnityEngine.UI;

public class ToastManager : MonoBehaviour {

	/**
	 * 
	 * declaring toastMessageLabel variable for initializing in inspector 
	 * so that we can set a label text using this variable 
	 * 
	 */

    public GameObject toastMessageLabelObj;

	// Use this for initialization
	void Start () {

		/**Initializing toast message container and hiding it*/
		gameObject.SetActive(false);

	}
	
	// Update is called once per frame
	void Update () {
        
    }

	/// <summary>
	/// Invoke looks up HideSelf by name, so renaming HideSelf silently stops the timed hide without
	/// a compile error.
	/// </summary>
	public void HideAfter(float seconds)
	{
		/*Invoke that will call HideSelf function after the given seconds, in place of an earlier one*/
		CancelInvoke ("HideSelf");
		Invoke ("HideSelf",seconds);

	}

    public void HideSelf()
    {
        //hides the toast message container and its label
        GetComponent<Image>().enabled = false;

        toastMessageLabelObj.GetComponent<Text>().enabled = false;

        this.gameObject.SetActive(false);
    }

	/**
	 * This function will show the message 
	 **/
	public void ShowMessage(string msg)
	{


        //Showing the hidden toast message container
        GetComponent<Image>().enabled = true;

        toastMessageLabelObj.GetComponent<Text>().enabled = true;

        // Font size grows by 0.07 per pixel of screen width past 480, so 480 gives 28 and 1080
        // gives 28 + 42 = 70. Narrower screens get smaller sizes.
        int fontSize =(int)(28+(( Screen.width-480)*0.07f));
		toastMessageLabelObj.GetComponent<CYVEVEXLabelHelper>().SetWrappedUnicodeText (msg,fontSize,false);
	}

    public void OkButtonClick()
    {
		
        HideSelf();

    }
}
