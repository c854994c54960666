/*
 * Shows the robot's damage breakdown: on each refresh it reads the per-cause counters from
 * ClientDataManager's RTSHpChangeVal, writes each cause's raw amount into a value Text and its
 * share of the total into a matching percent Text. Update accumulates frame time and calls
 * DoUpdate once more than 0.1 s has built up. DoUpdate does the reading, the percentage maths and
 * the rounding correction, and keeps no state between calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class HurtInfo : MonoBehaviour
{
    public Text value_bullet;
    public Text value_golf;
    public Text value_crash;
    public Text value_overheat;
    public Text value_overspeed;
    public Text value_overpower;
    public Text value_moduleoffline;
    public Text value_warning;

    public Text percent_bullet;
    public Text percent_golf;
    public Text percent_crash;
    public Text percent_overheat;
    public Text percen_overspeed;
    public Text percent_overpower;
    public Text percent_moduleoffline;
    public Text percent_warning;

    /// <summary>
    /// Seconds of frame time summed in Update; Start sets it to zero.
    /// </summary>
    private float updatTimeSpan;

    /// <summary>
    /// Cached ClientDataManager singleton, set in Start, which Unity runs before the first Update,
    /// so DoUpdate always finds it assigned.
    /// </summary>
    private ClientDataManager data;

    // Use this for initialization
    void Start()
    {
        this.updatTimeSpan = 0.0f;
        data = ClientDataManager.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        this.updatTimeSpan += Time.deltaTime;

        if (updatTimeSpan > 0.1f)  //100ms
        {
            DoUpdate();
        }
    }  
    
    private void DoUpdate()
    {
        // all is the divisor for every percentage, so shares are taken against the reported total
        // rather than the sum of the eight shown rows.
        int hurtSum = data.rdata.RTSHpChangeVal.all;
        int byBullet = data.rdata.RTSHpChangeVal.bybullet;
        int byGolf = data.rdata.RTSHpChangeVal.bygolf;
        int byCrash = data.rdata.RTSHpChangeVal.bycrash;
        int byOverHeat = data.rdata.RTSHpChangeVal.byoverheat;
        int byOverSpeed = data.rdata.RTSHpChangeVal.byoverspeed;
        int byOverPower = data.rdata.RTSHpChangeVal.byoverpower;
        int byModuleOffline = data.rdata.RTSHpChangeVal.bymoduleoffline;
        int byWarning = data.rdata.RTSHpChangeVal.bypunish;
        int byKillWarning = data.rdata.RTSHpChangeVal.bykill;
        int byWifiOffline = data.rdata.RTSHpChangeVal.bywifioffline;

        // A zero total would make every division below divide by zero, so that case goes to the
        // else branch and shows zeros instead.
        if (hurtSum != 0)
        {
            value_bullet.text = byBullet + "";
            value_golf.text = byGolf + "";
            value_crash.text = byCrash + "";
            value_overheat.text = byOverHeat + "";
            value_overspeed.text = byOverSpeed + "";
            value_overpower.text = byOverPower + "";
            // Two rows merge counters: module offline adds the wifi-offline counter, and warning
            // adds bypunish and bykill; the same sums are used for their percentages.
            value_moduleoffline.text = (byModuleOffline + byWifiOffline) + "";
            value_warning.text = (byWarning + byKillWarning) + "";

            // Each share is cast to int, which truncates toward zero, so the eight values usually
            // add up to slightly under 100.
            int byBulletPercent = (int)(((float)byBullet / hurtSum) * 100.0f);
            int byGolfPercent = (int)(((float)byGolf / hurtSum) * 100.0f);
            int byCrashPercent = (int)(((float)byCrash / hurtSum) * 100.0f);
            int byOverheatPercent = (int)(((float)byOverHeat / hurtSum) * 100.0f);
            int byOverSpeedPercent = (int)(((float)byOverSpeed / hurtSum) * 100.0f);
            int byOverPowerPrecent = (int)(((float)byOverPower / hurtSum) * 100.0f);
            int byModuleOfflinePercent = (int)(((float)(byModuleOffline + byWifiOffline) / hurtSum) * 100.0f);
            int byWaringPercent = (int)(((float)(byWarning + byKillWarning) / hurtSum) * 100.0f);

            // When truncation leaves the total off 100, one point goes to the first row, in the
            // order listed, whose share is neither 0 nor 100; for example three equal causes give
            // 33 + 33 + 33 = 99, and bullet becomes 34. Only one point is added per call, so a
            // shortfall of two or more remains.
            if (byBulletPercent + byGolfPercent + byCrashPercent + byOverheatPercent + byOverSpeedPercent + byOverPowerPrecent + byModuleOfflinePercent + byWaringPercent != 100)
            {
                if (byBulletPercent != 0 && byBulletPercent != 100)
                {
                    byBulletPercent += 1;
                }
                else if (byGolfPercent != 0 && byGolfPercent != 100)
                {
                    byGolfPercent += 1;
                }
                else if (byCrashPercent != 0 && byCrashPercent != 100)
                {
                    byCrashPercent += 1;
                }
                else if (byOverheatPercent != 0 && byOverheatPercent != 100)
                {
                    byOverheatPercent += 1;
                }
                else if (byOverSpeedPercent != 0 && byOverSpeedPercent != 100)
                {
                    byOverSpeedPercent += 1;
                }
                else if (byOverPowerPrecent != 0 && byOverPowerPrecent != 100)
                {
                    byOverPowerPrecent += 1;
                }
                else if (byModuleOfflinePercent != 0 && byModuleOfflinePercent != 100)
                {
                    byModuleOfflinePercent += 1;
                }
                else if (byWaringPercent != 0 && byWaringPercent != 100)
                {
                    byWaringPercent += 1;
                }

            }
            percent_bullet.text = byBulletPercent + "%";
            percent_golf.text = byGolfPercent + "%";
            percent_crash.text = byCrashPercent + "%";
            percent_overheat.text = byOverheatPercent + "%";
            percen_overspeed.text = byOverSpeedPercent + "%";
            percent_overpower.text = byOverPowerPrecent + "%";
            percent_moduleoffline.text = byModuleOfflinePercent + "%";
            percent_warning.text = byWaringPercent + "%";
        }
        else
        {
            value_bullet.text = "0";
            value_golf.text = "0";
            value_crash.text = "0";
            value_overheat.text ="0";
            value_overspeed.text = "0";
            value_overpower.text = "0";
            value_moduleoffline.text = "0";
            value_warning.text = "0";

            percent_bullet.text = "0%";
            percent_golf.text = "0%";
            percent_crash.text = "0%";
            percent_overheat.text = "0%";
            percen_overspeed.text = "0%";
            percent_overpower.text = "0%";
            percent_moduleoffline.text = "0%";
            percent_warning.text = "0%";
        }
    }
}
