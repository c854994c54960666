/*
 * Builds a grid of status icons from a prefab, one for each reported armor plate and light
 * indicator, plus shooters, camera, RFID, UWB, capacitor and main-control entries, and about every
 * 0.1 s sets each icon to the online or offline sprite. OnEnable builds the grid at once. DoUpdate
 * rebuilds the whole grid when the light or armor count in the robot data changes, and tears it
 * down while the client is logged out or the robot is disconnected. A separate dart entry stays
 * outside that rebuild cycle. ModuleItem_ wraps one instantiated prefab together with its first
 * Image and Text.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 机器人模块信息展示面板
/// </summary>
public class ModuleInfo : MonoBehaviour
{
    public GameObject prefab;
    public Transform grid;

    /// <summary>
    /// Seconds since the last refresh. Setting it to 1 in OnEnable and CreateModule makes the next
    /// Update pass the 0.1 s threshold at once.
    /// </summary>
    float updateTimeSpan;
    ClientDataManager data;

    /// <summary>
    /// Null when no shooter is built (no extra shooter on a dart or engineer robot). Otherwise it
    /// holds one or two entries.
    /// </summary>
    ModuleItem_[] shooters;
    /// <summary>
    /// One entry per strikeNum. Index i shows robotModule.strike[i].
    /// </summary>
    ModuleItem_[] armors;
    /// <summary>
    /// One entry per bloodNum. Index i shows robotModule.blood[i].
    /// </summary>
    ModuleItem_[] lamps;
    ModuleItem_   r_camera;
    ModuleItem_   rfid;
    ModuleItem_   uwb;
    /// <summary>
    /// Kept apart from the other entries: DestroyModule leaves it alone, and only DestroyDartModule
    /// removes it.
    /// </summary>
    ModuleItem_   dart;
    ModuleItem_   cap;
    ModuleItem_   maincontrol;
    ModuleItem_   pm;
    void Start()
    {
        updateTimeSpan = 0f;
        data = ClientDataManager.Instance;
    }

    void Update()
    {
        updateTimeSpan += Time.deltaTime;
        if (updateTimeSpan > 0.1f)
        {
            DoUpdate();
        }
    }

    void DoUpdate(){
        // The dart status is refreshed before the connection check, so it keeps updating while the
        // client's own robot is offline.
        if(data.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_SUCCESS && data.rdata.robotType == (int)RobotType.DART){
            UpdateDartModule();
        }
        if(data.LoginStatus != (int)LoginStatusEnum.LOGSTATUS_SUCCESS || !data.rdata.robotStatus.connState){
            DestroyModule();
            return;
        }

        updateTimeSpan = 0f;
        // CreateModule always creates lamps and armors together, so a non-null lamps means armors
        // is set too. Example: bloodNum going from 2 to 3 makes lamps.Length differ and triggers a
        // full rebuild.
        if(lamps == null || lamps.Length != data.rdata.robotModule.bloodNum 
            || armors.Length  != data.rdata.robotModule.strikeNum )
        {
            CreateModule();
        }
        UpdateModule();
    }

    /// <summary>
    /// OnEnable runs before Start on the first activation, so the data reference is fetched here as
    /// well. The grid is rebuilt on every enable.
    /// </summary>
    void OnEnable(){
        data = ClientDataManager.Instance;
        CreateModule();
        CreatDartModule();
        updateTimeSpan = 1f;
    }

    /// <summary>
    /// Any previous dart entry is removed in both branches, so re-enabling never leaves two, and a
    /// non-dart robot ends with none.
    /// </summary>
    void CreatDartModule(){
        if(data.rdata.robotType == (int)RobotType.DART){
            DestroyDartModule();
            var _item = GameObject.Instantiate(prefab, grid, false);
            dart = new ModuleItem_(ref _item, "Robot_Dart");
        }
        else{
            DestroyDartModule();
        }
    }

    /// <summary>
    /// Clears the current entries, then instantiates new ones as the last child of grid in this
    /// fixed order: armors, shooters, camera, RFID, UWB, main control, lights, capacitor. That
    /// order becomes their child order.
    /// </summary>
    void CreateModule(){
        DestroyModule();
        updateTimeSpan = 1f;

        // A count of zero gives an empty array, not null, so DoUpdate's length check matches and
        // does not rebuild on every tick.
        lamps   = new ModuleItem_[data.rdata.robotModule.bloodNum];
        armors  = new ModuleItem_[data.rdata.robotModule.strikeNum];
        for(int i = 0; i < armors.Length; ++i){
            var _item = GameObject.Instantiate(prefab, grid, false);
            armors[i] = new ModuleItem_(ref _item, "Module_Armor", i.ToString());
        }

        // No extra shooter: one primary entry, except for dart and engineer robots, which get
        // none. With an extra shooter: a dart gets one entry and every other type gets two.
        if(!data.rdata.robotModule.hasExShooter){
            if(data.rdata.robotType != (int)RobotType.DART && data.rdata.robotType != (int)RobotType.ENGINEER){
                shooters   = new ModuleItem_[1];
                var _item1 = GameObject.Instantiate(prefab, grid, false);
                shooters[0] = new ModuleItem_(ref _item1, "Module_SpeedMon", "Module_Primary");
            }
        }
        else{
            if(data.rdata.robotType == (int)RobotType.DART){
                shooters   = new ModuleItem_[1];
                var _item1 = GameObject.Instantiate(prefab, grid, false);
                shooters[0] = new ModuleItem_(ref _item1, "Module_SpeedMon", "Module_Primary");
            }
            else{
               shooters   = new ModuleItem_[2];
                var _item1 = GameObject.Instantiate(prefab, grid, false);
                var _item2 = GameObject.Instantiate(prefab, grid, false);
                if(data.rdata.robotType == (int)RobotType.HERO){
                    shooters[0] = new ModuleItem_(ref _item1, "Module_SpeedMon", "Module_Primary");
                    shooters[1] = new ModuleItem_(ref _item2, "Module_SpeedMon", "Module_Secondary");
                }
                else{
                    shooters[0] = new ModuleItem_(ref _item1, "Module_SpeedMon", "Module_Primary");
                    shooters[1] = new ModuleItem_(ref _item2, "Module_SpeedMon", "Module_Secondary");
                } 
            }    
        }

        if(data.rdata.robotModule.cameraNum >= 1){
            var _item = GameObject.Instantiate(prefab, grid, false);
            r_camera = new ModuleItem_(ref _item, "Module_VTM");
        }
        if(data.rdata.robotModule.rfidNum>=1){
            var _item = GameObject.Instantiate(prefab, grid, false);
            rfid = new ModuleItem_(ref _item, "Module_RFID");
        }
        if(data.rdata.robotModule.uwbNum>=1){
            var _item = GameObject.Instantiate(prefab, grid, false);
            uwb = new ModuleItem_(ref _item, "Module_UWB");
        }
        // The main-control entry is only built if the robot is connected at build time.
        if(data.rdata.robotStatus.connState){
            var _item = GameObject.Instantiate(prefab, grid, false);
            maincontrol = new ModuleItem_(ref _item, "Module_WIFI");
        }

        for(int i = 0; i < lamps.Length; ++i){
            var _item = GameObject.Instantiate(prefab, grid, false);
            lamps[i] = new ModuleItem_(ref _item, "Module_LightInd", i.ToString());
        }

        if(data.rdata.robotModule.capNum >=1){
            var _item = GameObject.Instantiate(prefab, grid, false);
            cap = new ModuleItem_(ref _item, "Module_CAP");
        }
    }

    /// <summary>
    /// Destroys each regular entry's GameObject. Unity's Destroy takes effect at the end of the
    /// frame. The dart entry is not touched.
    /// </summary>
    void DestroyModule(){
        if(uwb != null){
            uwb.DoDestroy();
        }
        if(rfid != null){
            rfid.DoDestroy();
        }
        if(r_camera != null){
            r_camera.DoDestroy();
        }
        if(lamps != null){
            foreach(var it in lamps){
                if(it != null){
                    it.DoDestroy();
                }
            }
        }
        if(armors != null){
            foreach(var it in armors){
                if(it != null){
                    it.DoDestroy();
                }
            }
        }
        if(shooters != null){
            foreach(var it in shooters){
                if(it != null){
                    it.DoDestroy();
                }
            }
        }
        if(cap != null){
            cap.DoDestroy();
        }
        if(maincontrol != null){
            maincontrol.DoDestroy();
        }
        if(pm != null){
            pm.DoDestroy();
        }
        //已销毁的模块不再引用，重建或UpdateModule时不会访问已销毁的对象
        lamps = armors = shooters = null;
        r_camera = rfid = uwb = cap = maincontrol = pm = null;
    }
    void DestroyDartModule(){
        if(dart != null){
            dart.DoDestroy();
            dart = null;
        }
    }
    /// <summary>
    /// Shows the connection state of robotsData entry 8 for the red team or entry 108 for the blue
    /// team. For any other team id the sprite stays unchanged.
    /// </summary>
    void UpdateDartModule(){
        if(dart != null){
            if(data.ClientTeamID == TEAM.RED){
                if(data.robotsData[8].robotStatus.connState){
                    dart.img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    dart.img.sprite = SpriteManager.Get("sundry_offline");
                }
            }
            if(data.ClientTeamID == TEAM.BLUE){
                if(data.robotsData[108].robotStatus.connState){
                    dart.img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    dart.img.sprite = SpriteManager.Get("sundry_offline");
                }
            }
        }
    }
    /// <summary>
    /// Precondition: robotModule.blood and strike must hold at least bloodNum and strikeNum flags,
    /// because each lamp i reads blood[i] and each armor i reads strike[i].
    /// </summary>
    void UpdateModule(){
        if(lamps != null && lamps.Length != 0){
            for(int i = 0; i < lamps.Length; ++i){
                if(data.rdata.robotModule.blood[i]){
                    lamps[i].img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    lamps[i].img.sprite = SpriteManager.Get("sundry_offline");
                }
            }
        }

        if(armors != null && armors.Length != 0){
            for(int i = 0; i < armors.Length; ++i){
                if(data.rdata.robotModule.strike[i]){
                    armors[i].img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    armors[i].img.sprite = SpriteManager.Get("sundry_offline");
                }
            }
        }

        // With a single shooter, a hero reads bigShooterDetect and every other type reads
        // smallShooterDetect[0].
        if(shooters != null && shooters.Length == 1){
            if(data.rdata.robotType == (int)RobotType.HERO){
                if(data.rdata.robotModule.bigShooterDetect){
                    shooters[0].img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    shooters[0].img.sprite = SpriteManager.Get("sundry_offline");
                }
            }
            else{
                if(data.rdata.robotModule.smallShooterDetect[0]){
                    shooters[0].img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    shooters[0].img.sprite = SpriteManager.Get("sundry_offline");
                }
            }
        }

        // With two shooters, a hero maps entry 0 to bigShooterDetect and entry 1 to
        // smallShooterDetect[0]. Other types map entries 0 and 1 to smallShooterDetect[0] and [1].
        if(shooters != null && shooters.Length == 2){
            if(data.rdata.robotType == (int)RobotType.HERO){
                if(data.rdata.robotModule.bigShooterDetect){
                    shooters[0].img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    shooters[0].img.sprite = SpriteManager.Get("sundry_offline");
                }

                if(data.rdata.robotModule.smallShooterDetect[0]){
                    shooters[1].img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    shooters[1].img.sprite = SpriteManager.Get("sundry_offline");
                }
            }
            else{
                if(data.rdata.robotModule.smallShooterDetect[0]){
                    shooters[0].img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    shooters[0].img.sprite = SpriteManager.Get("sundry_offline");
                }

                if(data.rdata.robotModule.smallShooterDetect[1]){
                    shooters[1].img.sprite = SpriteManager.Get("sundry_online");
                }
                else{
                    shooters[1].img.sprite = SpriteManager.Get("sundry_offline");
                }
            }
        }

        if(rfid != null){
            // Only the first RFID flag is shown, whatever rfidNum is.
            if(data.rdata.robotModule.rfid[0]){
                rfid.img.sprite = SpriteManager.Get("sundry_online");
            }
            else{
                rfid.img.sprite = SpriteManager.Get("sundry_offline");
            }
        }
        if(uwb != null){
            if(data.rdata.robotModule.uwb){
                uwb.img.sprite = SpriteManager.Get("sundry_online");
            }
            else{
                uwb.img.sprite = SpriteManager.Get("sundry_offline");
            }
        }
        if(r_camera != null){
            if(data.rdata.robotModule.camera){
                r_camera.img.sprite = SpriteManager.Get("sundry_online");
            }
            else{
                r_camera.img.sprite = SpriteManager.Get("sundry_offline");
            }
        }
        if(cap != null){
            if(data.rdata.robotModule.cap){
                cap.img.sprite = SpriteManager.Get("sundry_online");
            }
            else{
                cap.img.sprite = SpriteManager.Get("sundry_offline");
            }
        }
        if(maincontrol != null){
            if(data.rdata.robotStatus.connState){
                maincontrol.img.sprite = SpriteManager.Get("sundry_online");
            }
            else{
                maincontrol.img.sprite = SpriteManager.Get("sundry_offline");
            }
        }
    }
}

/// <summary>
/// Handle to one instantiated module icon. Its label is set once at construction and is not
/// refreshed afterwards.
/// </summary>
public class ModuleItem_{
    public GameObject item;
    public Image img;
    public Text txt;

    public ModuleItem_(ref GameObject _item, string label, string number = ""){
        item = _item;
        img = item.GetComponentInChildren<Image>();
        txt = item.GetComponentInChildren<Text>();
        // Primary and secondary tags go before the label, and anything else goes after it.
        // Example: ("Module_SpeedMon", "Module_Primary") gives GetString("Module_Primary") +
        // GetString("Module_SpeedMon"), while armor 1 gives GetString("Module_Armor") +
        // GetString("1").
        txt.text = (number == "Module_Primary" || number=="Module_Secondary")? LanguageManager.GetString(number) + LanguageManager.GetString(label): LanguageManager.GetString(label) + LanguageManager.GetString(number);
    }
    /// <summary>
    /// Only the GameObject is destroyed; img and txt still point at its components.
    /// </summary>
    public void DoDestroy(){
        GameObject.Destroy(item);
    }
}
