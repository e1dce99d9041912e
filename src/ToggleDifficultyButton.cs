/*
 * Two-option toggle bound to `Blackboard.Instance.hardcodeDifficultyEnabled`: option 1 stands for
 * true and option 2 for false. The state is shown by swapping `enableColor` and `disabledColor`
 * between the two backgrounds. `Awake` copies the stored flag into the display, and each touch
 * down on the attached `MeshButton` flips it and writes it back.
 */
using UnityEngine;

public class ToggleDifficultyButton : MonoBehaviour
{

    private MeshButton button;

    // UI
    public exSpriteBorder option1Background;
    public exSpriteBorder option2Background;
    public Color enableColor;
    public Color disabledColor;

    private bool option1Enabled;

    void Awake()
    {
        // Runs before `OnEnable` subscribes, so the colors match the stored flag before any tap.
        // Writing the flag back leaves it unchanged.
        SetToggleState(Blackboard.Instance.hardcodeDifficultyEnabled);
        button = GetComponent<MeshButton>();
    }

    void OnEnable()
    {
        // Subscribed only while enabled, using the `button` fetched in `Awake`.
        button.onTouchDown += ToggleClicked;
    }
    
    void OnDisable()
    {
        button.onTouchDown -= ToggleClicked;
    }

    private void ToggleClicked(InputManager.TouchCollision _collisionInfo)
    {
        if (option1Enabled)
        {
            option1Enabled = false;
            option1Background.color = disabledColor;
            option2Background.color = enableColor;

            Blackboard.Instance.hardcodeDifficultyEnabled = false;
        }
        else
        {
            option1Enabled = true;
            option1Background.color = enableColor;
            option2Background.color = disabledColor;

            Blackboard.Instance.hardcodeDifficultyEnabled = true;
        }
    }

    private void SetToggleState(bool _option1Enabled)
    {
        if (_option1Enabled)
        {
            option1Enabled = true;
            option1Background.color = enableColor;
            option2Background.color = disabledColor;

            Blackboard.Instance.hardcodeDifficultyEnabled = true;
        }
        else
        {
            option1Enabled = false;
            option1Background.color = disabledColor;
            option2Background.color = enableColor;

            Blackboard.Instance.hardcodeDifficultyEnabled = false;
        }
    }
}
