using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The offer to continue a lost run after a rewarded video. It shows the run's time and either the
/// new-record line or the best time.
/// </summary>
public class VideoRewardView : MonoBehaviour
{
    public Action<bool> closeViewDelegate;

    public Text timeTitle;
    public Text resultTitle;

    public void reset(int time, bool isNewResult, int best)
    {
        var localization = LocalizationManager.SharedManager;
        timeTitle.text = localization.getLocalizeStringByKey("time") + " " + time.ToString("D");
        if (isNewResult)
        {
            resultTitle.text = localization.getLocalizeStringByKey("new_record");
        }
        else
        {
            resultTitle.text = localization.getLocalizeStringByKey("best") + " " + best.ToString("D");
        }
    }

    public void videoClick()
    {
        AdManager.SharedManager.showAdForPurchase((isShownVideo) => { closeViewDelegate(isShownVideo); });
    }

    public void closeClick()
    {
        closeViewDelegate(false);
    }
}
