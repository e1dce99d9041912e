/*
 * One leaderboard row. Initialize activates the row and fills its optional position, name and
 * score texts from a Profile. SetPicture puts a texture on the picture object's material. Each
 * text field is skipped when it is not assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class FacebookScoreRow : MonoBehaviour
{
    public GameObject facebookPicture;
    public BravoText leaderboardPosition;
    public BravoText userName;
    public BravoText userScore;

    private void Start()
    {
    }

    private IEnumerator Test()
    {
        yield return new WaitForSeconds(0.15f);
        WWW www = new WWW("http://images.example/profile/sample_q.jpg");
        yield return www;
        SetPicture(www.texture);
        FacebookScores.Profile prof = new FacebookScores.Profile();
        prof.id = "11";
        prof.name = "Sample Player";
        prof.position = 0;
        prof.score = 6669;
        Initialize(prof);
    }

    public void Initialize(FacebookScores.Profile _profile)
    {
        gameObject.SetActive(true);

        if (leaderboardPosition != null)
        {
            // Position is zero-based, so a profile at position 0 shows as "1.".
            leaderboardPosition.SetText(string.Format("{0}.", _profile.position + 1));
        }
        if (userName != null)
        {
            userName.SetText(_profile.name);
        }
        if (userScore != null)
        {
            userScore.SetText(_profile.score);
        }
    }

    public void SetPicture(Texture2D _texture)
    {
        if (facebookPicture != null)
        {
            // Reading renderer.material gives this row its own material instance, so setting the
            // texture does not change other rows that share the template's material.
            facebookPicture.renderer.material.mainTexture = _texture;
        }
    }
}
