/*
 * Shows, each frame, the metres left to beat the saved best distance, and switches to the run's
 * own distance once it passes the record. The first time the record is passed, ShowNewRecord
 * recolours the texts, sets the new-highscore title, pulses the node and plays a sound. The
 * recolour lasts 0.3 s unless changeColor is set.
 */
using UnityEngine;
using System.Collections;

public class MetersToNextRecord : MonoBehaviour 
{
    public BravoText metersTitle;
    public BravoText metersValue;
    public Color textColor;
    public Color newRecordColor;
    public bool changeColor;
    public bool disableIfNoRecord;
    public Transform movableNode;
    public AudioClip newRecordSound;
    private bool newRecord;

    // Use this for initialization
    private void Start () 
    {
        metersTitle.SetColor(textColor);
        metersValue.SetColor(textColor);
        // With disableIfNoRecord set and no saved record, the whole object is hidden.
        if (Blackboard.Instance.saveData.bestRecord == 0 && disableIfNoRecord)
        {
            gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	private void Update () 
    {
        float newScore = 0;
        // In the REFILLING state the full record is shown instead of the remainder.
        if (GameMode.Instance.gameState == GameMode.GAME_STATE.REFILLING)
        {
            newScore = Blackboard.Instance.saveData.bestRecord;
        }
        else
        {
            newScore = Blackboard.Instance.saveData.bestRecord - GameMode.Instance.GetDistance();
        }

        metersValue.SetText(GetFloatFormated(newScore));
        // Example: with a record of 500, a distance of 320 shows 180; a distance of 520 shows 520
        // and, the first time, starts ShowNewRecord.
        if (GameMode.Instance.GetDistance() > Blackboard.Instance.saveData.bestRecord)
        {
            metersValue.SetText(GetFloatFormated(GameMode.Instance.GetDistance()));
            // newRecord is only ever set to true, so the celebration runs at most once per
            // instance.
            if (!newRecord)
            {
                newRecord = true;
                StartCoroutine(ShowNewRecord());
            }
        }
        else
        {
            metersValue.SetText(GetFloatFormated(newScore));
        }
	}

    private IEnumerator ShowNewRecord()
    {
        metersTitle.SetColor(newRecordColor);
        metersValue.SetColor(newRecordColor);
        metersValue.SetText(GetFloatFormated(GameMode.Instance.GetDistance()));
        metersTitle.SetKey("NEW_HIGHSCORE");
        TweenConfig scaleTween = new TweenConfig().scale(Vector3.one * 1.2f);
        scaleTween.setIterations(2);
        scaleTween.loopType = LoopType.PingPong;
        Go.to(movableNode, 0.15f, scaleTween);
        SoundManager.Instance.Play2DSound(newRecordSound);
        yield return new WaitForSeconds(0.3f);
        if (!changeColor)
        {
            metersTitle.SetColor(textColor);
            metersValue.SetColor(textColor);
        }
    }

    /// <summary>
    /// Drops the fraction without rounding, so 180.9 shows "180"; invariant culture keeps the dot
    /// as the separator.
    /// </summary>
    private string GetFloatFormated(float _float)
    {
        string floatString = _float.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (floatString.Contains("."))
        {
            floatString = floatString.Substring(0, floatString.IndexOf("."));
        }
        return floatString;
    }
}
