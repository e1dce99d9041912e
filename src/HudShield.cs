/*
 * Drives a shield button cooldown. DisableShieldButton hides the icon, turns off the collider,
 * shows a countdown and fades the background alpha from zero back to its original value over the
 * cooldown. Update runs only during the cooldown; it counts down and, when time runs out, restores
 * the button and switches this component off again.
 */
using UnityEngine;

public class HudShield : MonoBehaviour 
{
    public BravoText timeText;
    public GameObject shieldIcon;
    public exSprite background;
    private float timeCounter;
    private float originalBackgroundAlpha;
    private float alpha;

    /// <summary>
    /// Exposed as a property so the tween in Disable can animate it by the name "Alpha"; each set
    /// writes straight to the background.
    /// </summary>
    public float Alpha
    {
        get
        {
            return alpha; 
        }
        set
        {
            alpha = value;
            ChangeBackgroundAlpha(alpha);
        }
    }

    private void Awake()
    {
        // Captured once so the fade in Disable returns to the background's starting alpha.
        originalBackgroundAlpha = background.color.a;
    }

    public void DisableShieldButton(float _counter)
    {
        timeCounter = _counter;
        Disable();
    }

    private void Update()
    {
        // Once the counter reaches zero, Enable switches this component off, so Update stops being
        // called.
        if (timeCounter <= 0)
        {
            Enable();
        }
        timeText.SetText(GetSecondsString(timeCounter));
        timeCounter -= Time.deltaTime;
    }

    private void Enable()
    {
        enabled = false;
        timeText.gameObject.SetActive(false);
        shieldIcon.gameObject.SetActive(true);
        GetComponent<BoxCollider>().enabled = true;
    }

    private void Disable()
    {
        enabled = true;
        timeText.gameObject.SetActive(true);
        shieldIcon.gameObject.SetActive(false);
        GetComponent<BoxCollider>().enabled = false;
        ChangeBackgroundAlpha(0f);
        Go.to(this, timeCounter, new TweenConfig().floatProp("Alpha", originalBackgroundAlpha));
    }

    /// <summary>
    /// Truncates to one decimal using invariant culture: 3.678 shows "3.6" and 4 shows "4".
    /// </summary>
    public string GetSecondsString(float _time)
    {
        string time = _time.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (time.Contains("."))
        {
            time = time.Substring(0, time.IndexOf(".") + 2);
        }
        return time;
    }

    private void ChangeBackgroundAlpha(float _newValue)
    {
        Color backgroundColor = background.color;
        background.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, _newValue);
    }
}
