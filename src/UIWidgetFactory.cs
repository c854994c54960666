/*
 * Builds UI widgets at run time: each method loads a prefab by its Resources path and instantiates
 * a copy under a parent transform, usually returning the new GameObject. A single shared instance
 * is created lazily through Instance; its constructor looks up the Canvas, BattlePanel and three
 * numbered panels by name, and some methods parent under those cached transforms rather than a
 * caller-supplied one. Nothing loaded or created is cached, so each call loads the prefab again
 * and yields a separate copy that the caller owns. The red/blue pair methods create two widgets
 * and return neither.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIWidgetFactory
{
    /// <summary>
    /// Paths are relative to a Resources folder and omit the file extension, as Resources.Load
    /// requires; a path that matches no asset makes Resources.Load return null and the following
    /// Instantiate call throw.
    /// </summary>
    const string prefabPath_statusbarItem = "Prefabs/UI/StatusbarItem";
    const string prefabPath_crosshairItem = "Prefabs/UI/CrosshairItem";
    const string prefabPath_signallampItem = "Prefabs/UI/SignallampItem";
    /// <summary>
    /// Top-bar widgets share the TopWidget folder; the red and blue pairs below are created
    /// together by the void pair methods.
    /// </summary>
    const string prefabPath_TopWidget = "Prefabs/UI/TopWidget/TopRoundItem";
    const string prefabPath_teammateItem = "Prefabs/UI/Teammate/TeammateItem";
    const string prefabPath_airplaneStatusbarItem = "Prefabs/UI/Airplane/AirplaneStatusbarItem";
    const string prefabPath_siloItem = "Prefabs/UI/SiloItem";
    const string prefabPath_GainPoint = "Prefabs/UI/GainPoint";

    const string prefabPath_redBaseItem = "Prefabs/UI/TopWidget/RedBaseItem";
    const string prefabPath_blueBaseItem = "Prefabs/UI/TopWidget/BlueBaseItem";
    const string prefabPath_redGuardItem = "Prefabs/UI/TopWidget/RedGuardItem";
    const string prefabPath_blueGuardItem = "Prefabs/UI/TopWidget/BlueGuardItem";
    const string prefabPath_redOutpostItem = "Prefabs/UI/TopWidget/RedOutpostItem";
    const string prefabPath_blueOutpostItem = "Prefabs/UI/TopWidget/BlueOutpostItem";

    const string prefabPath_redAirplaneItem = "Prefabs/UI/Airplane/RedAirplaneItem";
    const string prefabPath_blueAirplaneItem = "Prefabs/UI/Airplane/BlueAirplaneItem";

    const string prefabPath_freezeItem = "Prefabs/UI/FreezeItem";
    const string prefabPath_sundryItem = "Prefabs/UI/Sundry/SundryItem";
    const string prefabPath_mapItem = "Prefabs/UI/Map/MapItem";
    const string prefabPath_mapPanel = "Prefabs/UI/Map/MapPanel";
    const string prefabPath_SetModulePanel = "Prefabs/UI/SetModulePanel/SetModulePanel";
    const string prefabPath_settingPanel = "Prefabs/UI/SetModulePanel/SettingPanel";
    const string prefabPath_helpItem = "Prefabs/UI/HelpItem";
    const string prefabPath_gmcodeItem = "Prefabs/UI/GMCodeItem";
    const string prefabPath_gamePreItem = "Prefabs/UI/GamePrepItem";
    const string prefabPath_validateItem = "Prefabs/UI/Validate/ValidateItem";
    const string prefabPath_validateItemLMS = "Prefabs/UI/Validate/ValidateItemLMS";

    const string prefabPath_validateAnimationRedWin = "Prefabs/UI/Validate/AnimationRedWin";
    const string prefabPath_validateAnimationBlueWin = "Prefabs/UI/Validate/AnimationBlueWin";
    const string prefabPath_validateAnimationDraw = "Prefabs/UI/Validate/AnimationDraw";
    const string prefabPath_validateAnimationTermination = "Prefabs/UI/Validate/AnimationTermination";

    const string prefabPath_islandInfoItem = "Prefabs/UI/IslandInfoItem";
    const string prefabPath_skillUpItem = "Prefabs/UI/SkillUpItem";

    const string prefabPath_supplyItem = "Prefabs/UI/StandSupplyItem2021";

    const string prefabPath_supplyItemRMUL2023 = "Prefabs/UI/StandSupplyItem2023RMUL";

    const string prefabPath_supplyHeroItem = "Prefabs/UI/HeroSupplyItem2021";
    const string prefabPath_messageCenter = "Prefabs/UI/Messages/MessageCenter";
    const string prefabPath_battleMessage = "Prefabs/UI/Messages/BattleMessage";
    const string prefabPath_tabItem = "Prefabs/UI/Tab/TabItem";



    /// <summary>
    /// Full-screen and overlay masks; some are created under a caller-supplied parent, others
    /// always under panel_0.
    /// </summary>
    const string prefabPath_maskManager = "Prefabs/UI/Masks/MaskItem";
    const string prefabPath_overHeatMask = "Prefabs/UI/Masks/OverHeatMask";
    const string prefabPath_overPowerMask = "Prefabs/UI/Masks/OverPowerMask";
    const string prefabPath_overSpeedMask = "Prefabs/UI/Masks/OverSpeedMask";
    const string prefabPath_moduleofflineMask = "Prefabs/UI/Masks/ModuleOfflineMask";
    const string prefabPath_HitEffectMask = "Prefabs/UI/Masks/HittedMask";
    const string prefabPath_lowblood = "Prefabs/UI/Masks/LowBloodMask";
    const string prefabPath_warning_1 = "Prefabs/UI/Masks/Waring1Mask";
    const string prefabPath_warning_2 = "Prefabs/UI/Masks/Waring2Mask";
    const string prefabPath_warning_3 = "Prefabs/UI/Masks/Waring3Mask";
    const string prefabPath_yellow_warning = "Prefabs/UI/Masks/YellowWarningMask";
    const string prefabPath_both_yellow_warning = "Prefabs/UI/Masks/BothYellowWarningMask";
    const string prefabPath_serverKill = "Prefabs/UI/Masks/ServerKillMask";
    const string prefabPath_reborn = "Prefabs/UI/Masks/RevivingMask";
    const string prefabPath_death = "Prefabs/UI/Masks/DeathMask";
    const string prefabPath_kickoff = "Prefabs/UI/Masks/KickOff";
    const string prefabPath_shooter_poweroff_tip = "Prefabs/UI/Masks/ShooterTip";
    const string prefabPath_performance_tp = "Prefabs/UI/Tip/XingNengTip";
    const string prefabPath_kickoff_byjudge = "Prefabs/UI/Tip/KickOffByJudge";
    const string prefabPath_kickoff_illegallogin = "Prefabs/UI/Tip/IllegalLoginKickOff";
    const string prefabPath_kickoff_byserver = "Prefabs/UI/Tip/KickOffByServer";
    

    const string prefabPath_smallRune = "Prefabs/UI/Rune/SmallRuneItem";
    const string prefabPath_bigRune = "Prefabs/UI/Rune/BigRuneItem";


    const string prefabPath_missileTip = "Prefabs/UI/Missile/MissileTip";
    const string prefabPath_missileMask = "Prefabs/UI/Masks/MissileHitMask";


    const string prefabPath_CoinItem = "Prefabs/UI/CoinSystem/CoinItem";
    const string prefabPath_Exchange = "Prefabs/UI/Exchange/ExchangeItem";


    const string prefabPath_Gripper = "Prefabs/UI/RMUT/Sapper/ReleaseMiner";
    const string prefabPath_MinerCount = "Prefabs/UI/RMUT/Sapper/IROStatusPrefab";


    const string prefabPath_DiskTip = "Prefabs/UI/Masks/DiskTip";

    const string prefabPath_HPPackage = "Prefabs/UI/HPPackage";




    /// <summary>
    /// Found once in the constructor and reused for every later call; nothing here reassigns them
    /// afterwards.
    /// </summary>
    Transform m_canvas;
    Transform m_battlePanel;
    /// <summary>
    /// Public so callers can pass one of these as the parent to the methods that take a Transform.
    /// </summary>
    public Transform panel_0;
    public Transform panel_1;
    public Transform panel_2;

    /// <summary>
    /// Created on first access to Instance and then kept; this class never clears it.
    /// </summary>
    static UIWidgetFactory m_instance;
    public static UIWidgetFactory Instance
    {
        get
        {
            // The first read of Instance runs the constructor, so it must happen while the scene
            // already contains all five named objects; later reads return the same object.
            if (m_instance == null)
            {
                m_instance = new UIWidgetFactory();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Private so Instance is the only way to get a factory.
    /// </summary>
    private UIWidgetFactory()
    {
        // GameObject.Find searches active objects only and returns null when none matches, in
        // which case the .transform access throws and Instance fails; if several objects share a
        // name, one of them is taken.
        m_canvas = GameObject.Find("Canvas").transform;
        m_battlePanel = GameObject.Find("BattlePanel").transform;
        panel_0 = GameObject.Find("Panel_0").transform;
        panel_1 = GameObject.Find("Panel_1").transform;
        panel_2 = GameObject.Find("Panel_2").transform;
    }

    /// <summary>
    /// Loads the prefab, then clones it under the given parent; passing false keeps the prefab's
    /// local position, rotation and scale relative to that parent, which is what UI elements laid
    /// out by RectTransform need.
    /// </summary>
    public GameObject CreateGamePreItem(Transform panel)
    {
        // The as cast yields null if the asset is not a GameObject, and Instantiate then throws.
        var item = Resources.Load(prefabPath_gamePreItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }
    /// <summary>
    /// Unlike most methods here it takes no parent and always places the widget under panel_2.
    /// </summary>
    public GameObject CreateValidateItem()
    {
        var item = Resources.Load(prefabPath_validateItem) as GameObject;
        var go = GameObject.Instantiate(item, panel_2, false) as GameObject;
        return go;
    }
    /// <summary>
    /// The four result animations share one pattern: each goes under the battle panel found at
    /// construction, and the caller picks which one to show.
    /// </summary>
    public GameObject CreateValidateAnimationRedWin()
    {
        var item = Resources.Load(prefabPath_validateAnimationRedWin) as GameObject;
        // m_battlePanel is private and set only in the constructor, so these animations cannot be
        // redirected to another parent.
        var go = GameObject.Instantiate(item, m_battlePanel, false) as GameObject;
        return go;
    }
    public GameObject CreateValidateAnimationBlueWin()
    {
        var item = Resources.Load(prefabPath_validateAnimationBlueWin) as GameObject;
        var go = GameObject.Instantiate(item, m_battlePanel, false) as GameObject;
        return go;
    }

    public GameObject CreateValidateAnimationDraw()
    {
        var item = Resources.Load(prefabPath_validateAnimationDraw) as GameObject;
        var go = GameObject.Instantiate(item, m_battlePanel, false) as GameObject;
        return go;
    }

    public GameObject CreateValidateAnimationTermination()
    {
        var item = Resources.Load(prefabPath_validateAnimationTermination) as GameObject;
        var go = GameObject.Instantiate(item, m_battlePanel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Caller-supplied parent; the same load-and-clone pattern is repeated by every method below
    /// that takes a Transform.
    /// </summary>
    public GameObject CreateHelpItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_helpItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreatePerformanceTip(Transform panel)
    {
        var item = Resources.Load(prefabPath_performance_tp) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }
    /// <summary>
    /// The three kick-off tip widgets differ only in the prefab they load; choosing among them is
    /// left to the caller.
    /// </summary>
    public GameObject CreateKickOffByJudgeWidget(Transform panel)
    {
        var item = Resources.Load(prefabPath_kickoff_byjudge) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateIllegalLoginKickOffWidget(Transform panel)
    {
        var item = Resources.Load(prefabPath_kickoff_illegallogin) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateKickOffByServerWidget(Transform panel)
    {
        var item = Resources.Load(prefabPath_kickoff_byserver) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Parent comes from the caller; the top bar pair items from CreateBaseItem, CreateGuardItem
    /// and CreateOutpostItem are separate calls.
    /// </summary>
    public GameObject CreateTopWidget(Transform panel)
    {
        var item = Resources.Load(prefabPath_TopWidget) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// The parameter shares the name of the panel_0 field and hides it, so the widget goes under
    /// whatever transform is passed, not the cached panel_0.
    /// </summary>
    public GameObject CreateGainPointItem(Transform panel_0)
    {
        var item = Resources.Load(prefabPath_GainPoint) as GameObject;
        var go = GameObject.Instantiate(item, panel_0, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Creates a red and a blue copy under the same parent and returns neither, so callers must
    /// find them through the parent's children if they need them.
    /// </summary>
    public void CreateBaseItem(Transform panel)
    {
        var item_red = Resources.Load(prefabPath_redBaseItem) as GameObject;
        var item_blue = Resources.Load(prefabPath_blueBaseItem) as GameObject;
        // Red is instantiated first, so it comes before blue in the parent's child order, which
        // decides their order in a layout group and which one draws underneath.
        var go_red = GameObject.Instantiate(item_red, panel, false) as GameObject;
        var go_blue = GameObject.Instantiate(item_blue, panel, false) as GameObject;
    }

    /// <summary>
    /// Status bar widgets for ground units and aircraft use different prefabs but the same
    /// parenting rules.
    /// </summary>
    public GameObject CreateStatusbar(Transform panel)
    {
        var item = Resources.Load(prefabPath_statusbarItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateAirplaneStatusbar(Transform panel)
    {
        var item = Resources.Load(prefabPath_airplaneStatusbarItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateSiloItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_siloItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateSignallampItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_signallampItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Same red-then-blue pair pattern as CreateBaseItem, with guard prefabs.
    /// </summary>
    public void CreateGuardItem(Transform panel)
    {
        var item_red = Resources.Load(prefabPath_redGuardItem) as GameObject;
        var item_blue = Resources.Load(prefabPath_blueGuardItem) as GameObject;
        var go_red = GameObject.Instantiate(item_red, panel, false) as GameObject;
        var go_blue = GameObject.Instantiate(item_blue, panel, false) as GameObject;

    }

    /// <summary>
    /// Same pattern with outpost prefabs; the pair is returned to no one.
    /// </summary>
    public void CreateOutpostItem(Transform panel)
    {
        var item_red = Resources.Load(prefabPath_redOutpostItem) as GameObject;

        var item_blue = Resources.Load(prefabPath_blueOutpostItem) as GameObject;

        var go_red = GameObject.Instantiate(item_red, panel, false) as GameObject;
        var go_blue = GameObject.Instantiate(item_blue, panel, false) as GameObject;
    }

    
    public GameObject CreateTeammateItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_teammateItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;

        return go;
    }

    /// <summary>
    /// Each call adds another crosshair under the parent; the factory does not check for an
    /// existing one.
    /// </summary>
    public GameObject CreateCrosshairItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_crosshairItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;

        return go;
    }

    /// <summary>
    /// The widget is parented under the canvas cached at construction and deactivated before it is
    /// returned, so it stays hidden until the caller calls SetActive(true).
    /// </summary>
    public GameObject CreateSetModulePanel(Transform panel)
    {
        var item = Resources.Load(prefabPath_SetModulePanel) as GameObject;
        var go = GameObject.Instantiate(item, Instance.m_canvas, false) as GameObject;
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Unlike CreateSetModulePanel, this one uses the given parent and leaves the clone active as
    /// the prefab was saved.
    /// </summary>
    public GameObject CreateSettingPanel(Transform panel)
    {
        var item = Resources.Load(prefabPath_settingPanel) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Clones the GM code prefab under the given parent; visibility is whatever the prefab was
    /// saved with.
    /// </summary>
    public GameObject CreateGMPanel(Transform panel)
    {
        var item = Resources.Load(prefabPath_gmcodeItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Same red-then-blue pair pattern, with airplane prefabs.
    /// </summary>
    public void CreateAirplaneItem(Transform panel)
    {
        var item_red = Resources.Load(prefabPath_redAirplaneItem) as GameObject;
        var item_blue = Resources.Load(prefabPath_blueAirplaneItem) as GameObject;
        var go_red = GameObject.Instantiate(item_red, panel, false) as GameObject;
        var go_blue = GameObject.Instantiate(item_blue, panel, false) as GameObject;
    }

    /// <summary>
    /// These mask methods take an explicit parent; the server-kill, reborn, death, kick-off and
    /// shooter tip methods further down use panel_0 instead.
    /// </summary>
    public GameObject CreateOverHeatMask(Transform parent)
    {
        var item = Resources.Load(prefabPath_overHeatMask) as GameObject;
        var go = GameObject.Instantiate(item, parent, false) as GameObject;
        return go;
    }
    public GameObject CreateOverPowerMask(Transform parent)
    {
        var item = Resources.Load(prefabPath_overPowerMask) as GameObject;
        var go = GameObject.Instantiate(item, parent, false) as GameObject;
        return go;
    }
    public GameObject CreateOverSpeedMask(Transform parent)
    {
        var item = Resources.Load(prefabPath_overSpeedMask) as GameObject;
        var go = GameObject.Instantiate(item, parent, false) as GameObject;
        return go;
    }
    public GameObject CreateHPReduceMask(Transform parent)
    {
        var item = Resources.Load(prefabPath_overSpeedMask) as GameObject;
        var go = GameObject.Instantiate(item, parent, false) as GameObject;
        return go;
    }

    public GameObject CreateIslandInfoItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_islandInfoItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateMaskManager(Transform panel)
    {
        var item = Resources.Load(prefabPath_maskManager) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;

        return go;
    }

    /// <summary>
    /// Maps a warning level to a prefab under panel_0: level 1 gives the both-yellow warning, level
    /// 2 the single yellow warning, and every other value, including 0 and negatives, returns null
    /// without creating anything, so callers must check the result.
    /// </summary>
    public GameObject CreateWarningMask(int level)
    {
        if(level == 1)
        {
            // Resources.Load is called without a type here, and the as cast on Instantiate's
            // result gives the GameObject.
            return GameObject.Instantiate(Resources.Load(prefabPath_both_yellow_warning), panel_0, false) as GameObject;
        }
        else if(level == 2)
        {
            return GameObject.Instantiate(Resources.Load(prefabPath_yellow_warning), panel_0, false) as GameObject;
        }
        return null;

    }


    public GameObject CreateModuleOfflineMask(Transform parent)
    {
        var item = Resources.Load(prefabPath_moduleofflineMask) as GameObject;
        var go = GameObject.Instantiate(item, parent, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Hit-effect and low-blood masks follow the same per-parent pattern as the over-limit masks
    /// above.
    /// </summary>
    public GameObject CreateHitEffectMask(Transform parent)
    {
        var item = Resources.Load(prefabPath_HitEffectMask) as GameObject;
        var go = GameObject.Instantiate(item, parent, false) as GameObject;
        return go;
    }
    public GameObject CreateLowBloodMask(Transform parent)
    {
        var item = Resources.Load(prefabPath_lowblood) as GameObject;
        var go = GameObject.Instantiate(item, parent, false) as GameObject;
        return go;
    }
    
    /// <summary>
    /// This and the next four methods always parent under panel_0 cached at construction, so their
    /// widgets share that panel's draw order with the warning masks.
    /// </summary>
    public GameObject CreateServerKill()
    {
        var item = Resources.Load(prefabPath_serverKill) as GameObject;
        var go = GameObject.Instantiate(item, panel_0, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Logs before loading, so the message appears even if the load or clone then fails.
    /// </summary>
    public GameObject CreateReborn()
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "creat relive widget ");
        var item = Resources.Load(prefabPath_reborn) as GameObject;
        var go = GameObject.Instantiate(item, panel_0, false) as GameObject;
        return go;
    }

    public GameObject CreateDeath()
    {
        var item = Resources.Load(prefabPath_death) as GameObject;
        var go = GameObject.Instantiate(item, panel_0, false) as GameObject;
        return go;
    }

    public GameObject CreateKickOff()
    {
        var item = Resources.Load(prefabPath_kickoff) as GameObject;
        var go = GameObject.Instantiate(item, panel_0, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Named without the Create prefix but behaves like the others: a new tip under panel_0 on each
    /// call.
    /// </summary>
    public GameObject ShooterPowerOffTip()
    {
        var item = Resources.Load(prefabPath_shooter_poweroff_tip) as GameObject;
        var go = GameObject.Instantiate(item, panel_0, false) as GameObject;
        return go;
    }

    public GameObject CreateSkillUpItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_skillUpItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Loads the 2023 RMUL supply prefab path, not the 2021 one declared above.
    /// </summary>
    public GameObject CreateSupplyItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_supplyItemRMUL2023) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }
    /// <summary>
    /// Hero supply widget loads the 2021 prefab path.
    /// </summary>
    public GameObject CreateSupplyHeroItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_supplyHeroItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateMessageCenter(Transform panel)
    {
        var item = Resources.Load(prefabPath_messageCenter) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Small and big rune widgets come from separate prefabs; callers choose which to create.
    /// </summary>
    public GameObject CreateSmallRuneItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_smallRune) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateBigRuneItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_bigRune) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Tip and mask for missiles are separate widgets, each created under the parent passed in, so
    /// the caller can place them in different panels.
    /// </summary>
    public GameObject CreateMissleTipItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_missileTip) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateMissleMaskItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_missileMask) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateTabItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_tabItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateFreezeItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_freezeItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateSundryItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_sundryItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Map item and map panel are separate prefabs from the same folder, cloned independently.
    /// </summary>
    public GameObject CreateMapItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_mapItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateMapPanel(Transform panel)
    {
        var item = Resources.Load(prefabPath_mapPanel) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Each battle message is a separate clone; removing old ones is up to the caller.
    /// </summary>
    public GameObject CreateBattleMessage(Transform panel)
    {
        var item = Resources.Load(prefabPath_battleMessage) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Each call creates a new coin widget; calling twice for the same parent leaves two copies.
    /// </summary>
    public GameObject CreateCoinItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_CoinItem) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    public GameObject CreateExchangeItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_Exchange) as GameObject;
        var go = GameObject.Instantiate(item,panel,false) as GameObject;
        return go;
    }

    /// <summary>
    /// 放雷
    /// </summary>
    public GameObject CreateGripperItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_Gripper) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Companion count widget from the same folder as the gripper prefab; created independently.
    /// </summary>
    public GameObject CreateMinerCountItem(Transform panel)
    {
        var item = Resources.Load(prefabPath_MinerCount) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }


    /// <summary>
    /// Disk tip prefab comes from the Masks folder but, unlike the panel_0 masks, is parented under
    /// the caller's transform.
    /// </summary>
    public GameObject CreateDiskTip(Transform panel)
    {
        var item = Resources.Load(prefabPath_DiskTip) as GameObject;
        var go = GameObject.Instantiate(item, panel, false) as GameObject;
        return go;
    }

    /// <summary>
    /// Like the rest it returns a fresh clone that the caller must destroy when no longer needed,
    /// since the factory keeps no reference to it.
    /// </summary>
    public GameObject CreateHPPackage(Transform panel)
    {
        var item = Resources.Load(prefabPath_HPPackage) as GameObject;
        var go = GameObject.Instantiate(item,panel,false)as GameObject;
        return go;
    }
}
