/*
 * Transition that fades its background renderers. Awake makes them transparent, and Update eases
 * alpha toward 1 while fadeIn is set and toward 0 after Exit clears it. Enter shows a localized
 * tip, hides the control image and calls back after half a second. Exit calls back after half a
 * second while the fade is still easing.
 */
using UnityEngine;
using System.Collections;



public class RunbotSceneTransition : SceneTransition
{
	public Renderer[] background;
	public float fadeSpeed = 1;
    public BravoText tipDescription;
    public GameObject controlImage;
    public string controlTipKey;

	private bool fadeIn;
    private static int accumulatedTimes;

	private void Awake()
	{
		foreach (Renderer r in background)
		{
			r.material.color = new Color(1f, 1f, 1f, 0);
		}
		fadeIn = true;
	}

	private void OnEnable()
	{
		
	}

	private void Update()
    {
        if (fadeIn)
		{
			foreach (Renderer r in background)
			{
				// Each frame closes a fraction of the gap; with fadeSpeed 1 and a 0.016 s frame,
				// alpha moves about 1.6% closer.
				r.material.color = Color.Lerp(r.material.color, new Color(1f,1f,1f,1), Time.deltaTime*fadeSpeed);
			}
		}
		else
		{
			foreach (Renderer r in background)
			{
				r.material.color = Color.Lerp(r.material.color, new Color(1f,1f,1f,0), Time.deltaTime*fadeSpeed);
			}
		}
	}

	public override IEnumerator Enter( TransitionEventHandler _enterFinishedCallback )
    {
        accumulatedTimes++;

		if(TipsManager.Instance != null)
        {
			TipsManager.TipDefinition tip = TipsManager.Instance.GetTip();
			if(tip != null)
            {
				tipDescription.SetText(LocalizationManager.getInstance().GetText(tip.name));
            }
			else
            {
				tipDescription.SetText(string.Empty);
            }
        }

        controlImage.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.5f);

        _enterFinishedCallback();
	}

	public override IEnumerator Exit( TransitionEventHandler _exitFinishedCallback )
    {
		fadeIn = false;
		yield return new WaitForSeconds(0.5f);
        _exitFinishedCallback();
	}
}
