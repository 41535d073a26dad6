/*
 * Shows a speedrun timer with a total time, one split per stage and a coin count. The start time,
 * stop time and lap table are static, so they outlive scene loads and are shared by every
 * instance. The expected order is ClearCount, StartCount, SetLapTime for each level reached, then
 * StopCount. Update reads the static state each frame and picks one of three cases. A start time
 * of MinValue hides everything. A stop time of MaxValue shows a live time. Any other stop time
 * shows the frozen result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スピードランナー向けチェックポイント表示
/// </summary>
public class LapSplit : MonoBehaviour
{
    public static DateTime StartDateTime { get; set; }

    public static DateTime StopDateTime { get; set; }

    public static Dictionary<int, DateTime> LapTimes { get; set; } = new Dictionary<int, DateTime>();

    public Text TotalText;

    public Text CoinText;

    public List<Text> LapTexts;



    private void Start()
    {
        CoinText?.gameObject.SetActive(false);
    }

    private void Update()
    {
        // ClearCount sets StartDateTime to MinValue, which means no run is being timed.
        if (StartDateTime <= DateTime.MinValue)
        {
            HideCounts();
            return;
        }

        // StartCount sets StopDateTime to MaxValue, which marks a run in progress, so the display
        // runs against the current clock.
        if (StopDateTime >= DateTime.MaxValue)
        {
            ShowCounts(DateTime.Now);
            return;
        }

        ShowCounts(StopDateTime);
    }


    public bool Visible { get { return CoinText.isActiveAndEnabled; } }

    public void ClearCount()
    {
        StartDateTime = DateTime.MinValue;
        StopDateTime = DateTime.MinValue;
        LapTimes = new Dictionary<int, DateTime>();
    }

    public void StartCount()
    {
        StartDateTime = DateTime.Now;
        StopDateTime = DateTime.MaxValue;
    }

    public void StopCount()
    {
        StopDateTime = DateTime.Now;
        if (CoinText != null)
        {
            CoinText.text = $"{ResultController.TotalCoins}";
        }

        // The coin count is shown only when a run was actually started.
        if (StartDateTime != DateTime.MinValue)
        {
            CoinText?.gameObject.SetActive(true);
        }
    }

    public void HideCounts()
    {
        CoinText?.gameObject.SetActive(false);
        TotalText.gameObject.SetActive(false);
        foreach (var lapText in LapTexts)
        {
            lapText.gameObject.SetActive(false);
        }
    }

    private void ShowCounts(DateTime to)
    {
        var total = to - StartDateTime;
        TotalText.text = LapString(total);
        TotalText.gameObject.SetActive(true);

        // Lap keys are 1-based stage levels, while LapTexts is 0-based, so LapTexts needs at least
        // MaxStageNumber entries. Stages without a recorded lap keep their text hidden.
        for (int i = 0; i < Constant.MaxStageNumber; ++i)
        {
            if (!LapTimes.ContainsKey(i + 1))
            {
                LapTexts[i].gameObject.SetActive(false);
            }
            else
            {
                var lapText = LapTexts[i];
                // Each split is measured from the run start, not from the previous lap.
                lapText.text = $"{i + 1},  " + LapString(LapTimes[i + 1] - StartDateTime);
                lapText.gameObject.SetActive(true);
            }
        }
    }

    public void SetLapTime(int level)
    {
        LapTimes[level] = DateTime.Now;
    }


    string LapString(TimeSpan lap)
    {
        if (lap < TimeSpan.FromSeconds(60))
        {
            // Under a minute, 12.345 s gives "12.34". At a minute or more, 65.437 s gives Minutes
            // 1, Seconds 5 and Milliseconds 437 / 10 = 43, which gives "1:05.43".
            return $"{lap.Seconds}.{(lap.Milliseconds / 10):D2}";
        }
        return $"{lap.Minutes}:{lap.Seconds:D2}.{(lap.Milliseconds / 10):D2}";
    }
}
