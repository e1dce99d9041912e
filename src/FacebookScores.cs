/*
 * Builds a friends leaderboard from the app's Facebook Graph scores. The object stays inactive
 * until BravoFacebookManager reports all info ready; then it requests scores and listens for
 * logout. A logout destroys the rows and waits for the ready event again. RequestScores turns each
 * returned score into a Profile and keeps up to 25 of them. It then clones exampleRow for the rows
 * it shows and fills the separate player row. RequestPictures then asks for each kept profile's
 * picture plus the player's own. The pictures are delivered to rows through friendsLeaderboard,
 * which maps a profile id to its row.
 */
using System;
using System.Collections.Generic;
using Prime31;

using UnityEngine;
using Random = UnityEngine.Random;

public class FacebookScores : MonoBehaviour
{
    /// <summary>
    /// Number of table rows; one more is allowed when the player's own entry falls inside the
    /// table.
    /// </summary>
    public int maxRows;
    /// <summary>
    /// Vertical gap between cloned rows in world units; row i sits i * rowSeparation below
    /// exampleRow.
    /// </summary>
    public float rowSeparation;
    public FacebookScoreRow exampleRow;
    public FacebookScoreRow userScoreRow;

    /// <summary>
    /// Number of pictures received in the current round, compared with profileList.Count + 1.
    /// </summary>
    private int readyPictures;
    private Dictionary<string, FacebookScoreRow> friendsLeaderboard = new Dictionary<string, FacebookScoreRow>();
    /// <summary>
    /// Profiles in the order the Graph response lists them, capped at 25.
    /// </summary>
    private List<Profile> profileList = new List<Profile>();

    /// <summary>
    /// The manager's event is an ordinary delegate, so this component still receives
    /// AllInfoReadyEvent while inactive, and the handler reactivates it.
    /// </summary>
    private void Start()
    {
        if (!BravoFacebookManager.AllInfoReady)
        {
            gameObject.SetActive(false);
            if (BravoFacebookManager.Instance != null)
            {
                BravoFacebookManager.Instance.AllInfoReadyEvent += AllInfoReadyHandler;
            }
        }
        else
        {
            AllInfoReadyHandler();
        }
    }
    private void OnEnable()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer &&
            Application.platform != RuntimePlatform.Android &&
            Application.platform != RuntimePlatform.WindowsEditor &&
            Application.platform != RuntimePlatform.OSXEditor)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    private void AllInfoReadyHandler()
    {
        Debug.Log("[FACEBOOK] SCORES ALL INFO READY HANDLER");
        // The handler unsubscribes first, so a later ready event cannot rebuild the table again;
        // LogoutSucceed subscribes it again.
        BravoFacebookManager.Instance.AllInfoReadyEvent -= AllInfoReadyHandler;

        gameObject.SetActive(true);
        RequestScores(BravoFacebookManager.Instance.facebookAppId, true, null);
        BravoFacebookManager.Instance.LogOutEvent += LogoutSucceed;
    }

    public void PostFacebookScores(int _scores)
    {
        // A score is posted only when there is an access token and a user id. The table is then
        // refreshed whether or not the post succeeded.
        if (BravoFacebookManager.HasAccesToken && !string.IsNullOrEmpty(BravoFacebookManager.UserId))
        {
            Prime31.Facebook.instance.postScore(_scores, (didSucceed) =>
            {
                Debug.Log("[FACEBOOK] Score post suceeded? " + didSucceed);
                // The callback can arrive later, so the table is refreshed only if the object is
                // still active at that point.
                if (gameObject != null && gameObject.activeSelf)
                {
                    RequestScores(BravoFacebookManager.Instance.facebookAppId, true, null);
                }
            });
        }
    }

    private void completionHandler(string error, object result)
    {
        if (error != null)
        {
            Debug.LogError(error);
        }
        else
        {
            Utils.logObject(result);
        }
    }

    public void RequestScores(string _appId, bool _initializeRows = true, Action _callback = null)
    {
        // Nothing happens until the manager has all info; _callback is not called in that case.
        if (!BravoFacebookManager.AllInfoReady)
            return;

        // For example, app id "123" requests the Graph edge "123/scores".
        string profileEdge = _appId + "/scores";

        // Set when the player's own entry falls inside the table, which then gets one extra row.
        bool oneRowMore = false;
        Prime31.Facebook.instance.graphRequest(profileEdge, (error, obj) =>
        {
            if (error != null)
            {
                Debug.Log("[FACEBOOK] error requesting scores");
                return;
            }
            // Clear runs only after a successful response, so a failed request leaves the old rows
            // in place.
            Clear();

            Utils.logObject(obj);

            #region NICE
            // Every value of the response is read as a list of score entries. Each entry is a
            // dictionary with "score", "application" and "user" keys.
            Dictionary<string, object> result = obj as Dictionary<string, object>;

            foreach (KeyValuePair<string, object> pair in result)
            {
                List<object> scores_list = pair.Value as List<object>;
                foreach (object score_object in scores_list)
                {
                    int scorePoints = 0;
                    string profileName = string.Empty;
                    string profileId = string.Empty;
                    // Get dictionary
                    Dictionary<string, object> score = score_object as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> scorePair in score)
                    {
                        string cosa = scorePair.Key.ToString();
                        switch (cosa)
                        {
                            case "score":
                                {
                                    // Convert.ToInt32 accepts whatever numeric type the parser
                                    // produced for the score.
                                    scorePoints = Convert.ToInt32(scorePair.Value);
                                }
                                break;
                            case "application":
                                break;
                            case "user":
                                {
                                    // The user's name is shown in the row; the id matches rows,
                                    // pictures and the player.
                                    Dictionary<string, object> user = (Dictionary<string, object>)scorePair.Value;
                                    profileName = user["name"].ToString();
                                    profileId = user["id"].ToString();
                                }
                                break;
                        }
                    }

                    FacebookScores.Profile profile = new FacebookScores.Profile();
                    profile.name = profileName;
                    profile.id = profileId;
                    profile.score = scorePoints;
                    profile.position = profileList.Count; // we add the current position

                    // The player row is filled even when the player's entry comes after the first
                    // 25 kept profiles, because the cap is applied below.
                    if (_initializeRows && userScoreRow != null && profileId == BravoFacebookManager.UserId)
                    {
                        userScoreRow.Initialize(profile);

                        // With maxRows 5, a player at zero-based position 5 or above fits in the
                        // table's one more row, so the separate player row is hidden.
                        if (profile.position <= maxRows)
                        {
                            userScoreRow.gameObject.SetActive(false);
                            oneRowMore = true;
                        }

                        // Zero-based positions 0 and 1, meaning first and second place, both raise
                        // FACEBOOK_FIRST_POSITION, on every refresh that includes the player.
                        if (profile.position == 1 || profile.position == 0)
                        {
                            BravoMissionManager.Instance.IncreaseValue("FACEBOOK_FIRST_POSITION", 1.0f);
                        }
                    }
                    // Entries after the first 25 are still parsed, so the player's own entry can
                    // be found, but they are not kept.
                    if (profileList.Count < 25)
                    {
                        profileList.Add(profile);
                    }
                }
            }
            #endregion

            // Clear already destroyed the old rows; the dictionary is emptied here so new rows can
            // be added under the same ids.
            if (_initializeRows)
            {
                // initialize rows
                friendsLeaderboard.Clear();

                // Step one,calculate number of rows
                int numberOfRows = maxRows;
                // With maxRows 5 and the player in the table, the count is 6; if only 4 profiles
                // were kept, it drops to 4.
                if (oneRowMore)
                    numberOfRows++;

                if (profileList.Count < numberOfRows)
                    numberOfRows = profileList.Count;

                for (int i = 0; i < numberOfRows; i++)
                {
                    Profile profile = profileList[i];
                    // Each clone is moved down from the template; with rowSeparation 0.5, row 2
                    // sits 1 unit below it.
                    FacebookScoreRow row = Instantiate(exampleRow, exampleRow.transform.position + Vector3.down * rowSeparation * i, exampleRow.transform.rotation) as FacebookScoreRow;
                    row.gameObject.SetActive(true);
                    // Setting transform.parent keeps the world position from Instantiate, so the
                    // row stays where it was placed and moves with the table's parent.
                    row.transform.parent = exampleRow.transform.parent;
                    row.name = row.name + i;
                    row.Initialize(profile);

                    friendsLeaderboard.Add(profile.id, row);
                }
                // The template is hidden after cloning, because it only serves as the model for
                // the rows.
                exampleRow.gameObject.SetActive(false);
            }

            // Pictures are requested after every successful response, even when the rows were not
            // rebuilt.
            RequestPictures();

            if (_callback != null)
                _callback();

        });
    }

    #region Picutre
    public void RequestPictures()
    {
        // Each round counts from zero and keeps a single subscription.
        readyPictures = 0;
        BravoFacebookManager.Instance.PictureReadyEvent -= PictureReadyHandler;
        BravoFacebookManager.Instance.PictureReadyEvent += PictureReadyHandler;
        foreach (FacebookScores.Profile profile in profileList)
        {
            BravoFacebookManager.Instance.RequestProfilePicture(profile.id);
        }
        // The player's id is requested even if it is already in the list. This makes
        // profileList.Count + 1 requests, the number PictureReadyHandler waits for.
        BravoFacebookManager.Instance.RequestProfilePicture(BravoFacebookManager.UserId);
    }

    private void PictureReadyHandler(string _profileId, Texture2D _pictureTexture)
    {
        // The handler unsubscribes once every requested picture has come: one per listed profile
        // and the player's own.
        readyPictures++;
        // A picture whose id has no row, such as one for a kept profile beyond the shown rows, is
        // only counted.
        if (friendsLeaderboard.ContainsKey(_profileId))
        {
            friendsLeaderboard[_profileId].SetPicture(_pictureTexture);
        }
        if (userScoreRow != null && _profileId == BravoFacebookManager.UserId)
        {
            userScoreRow.SetPicture(_pictureTexture);
        }

        if (readyPictures == profileList.Count + 1)
        {
            BravoFacebookManager.Instance.PictureReadyEvent -= PictureReadyHandler;
        }
    }
    #endregion

    /// <summary>
    /// Returns to the waiting state: the object is hidden, its rows are destroyed, and it
    /// subscribes to AllInfoReadyEvent so the next login rebuilds the table.
    /// </summary>
    public virtual void LogoutSucceed()
    {
        Debug.Log("[FACEBOOK] SCORES ALL INFO LOGOUT");

        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }

        Clear();

        if (BravoFacebookManager.Instance != null)
        {
            BravoFacebookManager.Instance.AllInfoReadyEvent += AllInfoReadyHandler;
        }

        BravoFacebookManager.Instance.LogOutEvent -= LogoutSucceed;

        readyPictures = 0;
    }

    /// <summary>
    /// Destroys the row objects but keeps their keys in friendsLeaderboard; RequestScores removes
    /// those keys before adding new rows.
    /// </summary>
    private void Clear()
    {
        profileList.Clear();
        foreach (KeyValuePair<string, FacebookScoreRow> rowPair in friendsLeaderboard)
        {
            // Unity's equality check treats a row that is already destroyed as null, so it is
            // skipped.
            if(rowPair.Value != null && rowPair.Value.gameObject != null)
                Destroy(rowPair.Value.gameObject);
        }
    }

    /// <summary>
    /// Removes the subscriptions to the manager's events, so the manager no longer calls this
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (BravoFacebookManager.Instance != null)
        {
            BravoFacebookManager.Instance.AllInfoReadyEvent -= AllInfoReadyHandler;
            BravoFacebookManager.Instance.PictureReadyEvent -= PictureReadyHandler;
        }

        BravoFacebookManager.Instance.LogOutEvent -= LogoutSucceed;
    }

    // Aux:
    public Profile[] GetScoresProfile()
    {
        // Returns a new array that holds the same Profile objects as the kept list.
        return profileList.ToArray();
    }
    /// <summary>
    /// One leaderboard entry; position is zero-based.
    /// </summary>
    public class Profile
    {
        public string name;
        public string id;
        public int score;
        public int position;
    }
}
