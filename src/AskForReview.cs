/*
 * Counts, per app version, how often a store-rating prompt has been considered, and keeps that
 * count plus a version-independent never-ask flag in PlayerPrefs as one serialized record.
 * Initialize must run first, since it sets the version and loads only the count saved under that
 * exact version. Every count change or button choice rewrites the whole record.
 */
using UnityEngine;

public class AskForReview : MonoBehaviour {
    
    private const string KEY_NUMBER_OF_TIMES_TRIED = "NUMBER_OF_TIMES_TRIED";
    private const string KEY_NEVER_ASK_AGAIN = "NEVER_ASK_AGAIN";
	/// <summary>
	/// The labels double as the switch cases in alertButtonClicked, so a button must pass back its
	/// exact label.
	/// </summary>
	private const string YES_RATE_IT = "Yes, rate it!";
	private const string DONT_ASK_AGAIN = "Don't ask again";
	private const string REMIND_ME_LATER = "Remind me later";
    private string _title;
    private string _message = "Please rate this update on App Store so that we can continue adding more great stuff to the game!";
    private int _numberOfTimesTried;
    private bool _neverAskAgain;

    public int askAfterNumberOfTimes = 10;
    
    public string nameOfApp = "Wild Blocks Rush";
	public string appId = string.Empty;
    
    private string[] _buttons;
    
    private string _appVersion = string.Empty;
	
	void OnEnable() 
    {

	}
	
	void OnDisable() 
    {

	}
	
	void Awake() 
    {
        // The title is built once here, so later changes to nameOfApp don't reach it.
        _title = "Enjoy " + nameOfApp + "?";
	}
    
    public void Initialize(string appVersion)
    {
        // An empty version is how TryToAsk detects a missing Initialize call.
        _appVersion = appVersion;
        _buttons = new string[] { YES_RATE_IT, DONT_ASK_AGAIN, REMIND_ME_LATER };
        LoadStoredReviewsData(_appVersion);
    }

	void Start() 
    {
        
	}
    
    private void alertButtonClicked(string text) 
    {
        // Remind me later zeroes the count so ShouldAsk can reach the threshold again; the rate
        // choice saves nothing.
        switch (text)
        {
            case YES_RATE_IT:
                string url = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" + appId +
                             "&pageNumber=0&sortOrdering=1&type=Purple+Software&mt=8";
                Application.OpenURL(url);
                break;
            case DONT_ASK_AGAIN:
                _neverAskAgain = true;
                SaveReviewDatas(_appVersion);
                break;
            case REMIND_ME_LATER:
                _numberOfTimesTried = 0;
                SaveReviewDatas(_appVersion);
                break;
            default:
                break;
        }
    }

    public bool TryToAsk()
    {
        // Returns false on every path, logging an error only when no version was set.
        if (_appVersion == string.Empty)
        {
            Debug.LogError("Warning! Ask for review not initialized!");
        }
        return false;
    }
    
    private bool ShouldAsk()
    {
        // The count is compared with ==, so with askAfterNumberOfTimes at 10 only the tenth call
        // returns true; later calls return false until the count is reset.
        _numberOfTimesTried++;
        SaveReviewDatas(_appVersion);
	    if (_numberOfTimesTried == askAfterNumberOfTimes)
	    {
		    return true;
	    }
        else
        {
            return false;
        }
	    
   }
    
    void SaveReviewDatas(string appVersion)
    {
        // Only the given version's entry is written, replacing counts stored for any other
        // version.
        SerializeItem reviewDatas = new SerializeItem("reviewDatas", null, "1.0");
        reviewDatas.AddItem("_neverAskAgain", _neverAskAgain);
        reviewDatas.AddItem(SerializeReviewData(appVersion, _numberOfTimesTried));
        PlayerPrefs.SetString("reviewDatas", reviewDatas.Serialize());
        PlayerPrefs.Save();
    }

    void LoadStoredReviewsData(string appVersion)
    {
        
        string rawReviewData = PlayerPrefs.GetString("reviewDatas", null);
        if (rawReviewData != null && rawReviewData != string.Empty)
        {
            // Deserialize
            SerializeItem serializedData = SerializeItem.Deserialize(rawReviewData);
            _neverAskAgain = serializedData.GetItemBoolValue("_neverAskAgain", false);
            foreach (SerializeItem serializedItem in serializedData.Items)
            {
                DeserializeAndMergeSetReviewData(serializedItem, appVersion);
            }
        }
    }

    bool DeserializeAndMergeSetReviewData(SerializeItem serializedItem, string targetAppVersion)
    {
        if (serializedItem != null)
        {
            int numberOfTimesTried = serializedItem.GetItemIntValue("numberOfTimesTried", -1);
            string appVersion = serializedItem.GetItemStringValue("appVersion", "-1.0f");
            // Entries still holding either default passed above are skipped. Example: stored
            // version 1.2 with count 7, Initialize("1.3") matches nothing, the count stays 0, and
            // the next save replaces the record with 1.3.
            if (numberOfTimesTried != -1 && appVersion != "-1.0f")
            {
                if (appVersion == targetAppVersion)
                {
                    _numberOfTimesTried = numberOfTimesTried;
                    return true;
                }
               
            }  
            return false;
        }
        else
        {
           return false; 
        }
    }

    SerializeItem SerializeReviewData(string appVersion, int numberOfTimesTried)
    {
        SerializeItem serializeItem = new SerializeItem("reviewData");
        serializeItem.AddItem("appVersion", appVersion);
        serializeItem.AddItem("numberOfTimesTried", numberOfTimesTried);
        return serializeItem;
    }
}
