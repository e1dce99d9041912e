/*
 * Shows a number of charges as a row of sprites. Initialize hides or tints the slots beyond the
 * maximum and marks the first slots as filled, and UpdateCharges fills or empties slots at the end
 * of the filled run. Each change swaps the sprite and colour and plays a short pulse: larger for
 * filled slots, smaller for emptied ones.
 */
using UnityEngine;

public class HudFillableElements : MonoBehaviour 
{
    public exSprite[] charges;
    public Color enabledColor;
    public Color disabledColor;
    public Color notAvailibleColor;
    public bool showNotAvailibles;
    public Texture2D textureIfEmpty;
    public Texture2D textureIfFilled;
    private int availibleCharges;
    private int maxCharges;
    private TweenConfig enableTweenConfig = new TweenConfig().scale(Vector3.one * 1.2f);
    private TweenConfig disableTweenConfig = new TweenConfig().scale(Vector3.one * 0.8f);

    private void Awake()
    {
        // Both pulses scale out and back over two ping-pong iterations, ending at a scale of one.
        enableTweenConfig.loopType = LoopType.PingPong;
        enableTweenConfig.setIterations(2);
        disableTweenConfig.loopType = LoopType.PingPong;
        disableTweenConfig.setIterations(2);
    }

    public void Initialize(int _maxCharges, int _charges)
    {        
        availibleCharges = _charges;
        maxCharges = _maxCharges;

        // Slots past _maxCharges are hidden, or kept and tinted when showNotAvailibles is set. The
        // array must hold at least _maxCharges sprites.
        for (int i = _maxCharges; i < charges.Length; i++)
        {
            if (!showNotAvailibles)
            {
                charges[i].gameObject.SetActive(false);
            }
            else
            {
                charges[i].color = notAvailibleColor;
            }
        }
        for (int i = 0; i < maxCharges; i++)
        {
            if (i < _charges)
            {
                EnableEffect(charges[i]);
            }
            else
            {
                DisableEffect(charges[i]);
            }
        }
    }

    public void UpdateCharges(int _quantity)
    {
        // A change that would go above maxCharges or below zero is ignored entirely, not clamped.
        // Example: with 3 of 5 filled, +2 fills slots 3 and 4, and -2 empties slots 2 and 1.
        if (availibleCharges + _quantity > maxCharges || availibleCharges + _quantity < 0)
        {
            return;
        }
        if (_quantity > 0)
        {
            for (int i = availibleCharges; i < availibleCharges + _quantity; i++)
            {
                EnableEffect(charges[i]);
            }
        }
        else if (_quantity < 0)
        {
            for (int i = availibleCharges - 1; i > availibleCharges - 1 + _quantity; i--)
            {
                DisableEffect(charges[i]);
            }
        }
        availibleCharges += _quantity;
    }

    private void EnableEffect(exSprite _charge)
    {
        if (textureIfEmpty != null)
        {
            _charge.SetSprite(_charge.atlas, _charge.atlas.GetIndexByName(textureIfFilled.name));
        }
        _charge.color = enabledColor;
        // Resetting scale first makes each pulse start from normal size.
        _charge.transform.localScale = Vector3.one;
        Go.to(_charge.transform, 0.2f, enableTweenConfig);
    }

    private void DisableEffect(exSprite _charge)
    {
        if (textureIfEmpty != null)
        {
            _charge.SetSprite(_charge.atlas, _charge.atlas.GetIndexByName(textureIfEmpty.name));
        }
        _charge.color = disabledColor;
        _charge.transform.localScale = Vector3.one;
        Go.to(_charge.transform, 0.2f, disableTweenConfig);
    }
}
