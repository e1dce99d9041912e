/*
 * Shows shop status messages by localization key: Open shows the object with a key, and Close sets
 * a final key, then hides the object after the given seconds.
 */
using UnityEngine;
using System.Collections;

public class BravoShopMessagePopUp : MonoBehaviour {

    public BravoText messageText;



	// Use this for initialization
	void Awake () {
        // Hidden from the start, so it only appears once Open is called.
        gameObject.SetActive(false);
	}
	

    void OnDestroy()
    {
        
    }
   
    public void Open(string _message)
    {
        gameObject.SetActive(true);
        messageText.SetKey(_message);


    }

    public void Close(string _message, float _delay)
    {

        messageText.SetKey(_message);

        StartCoroutine(DelayedClose(_delay));





    }

    #region PRIVATE METHODS

    IEnumerator DelayedClose(float _delay)
    {

        yield return new WaitForSeconds(_delay);
        gameObject.SetActive(false);
    }



    #endregion PRIVATE METHODS



}
