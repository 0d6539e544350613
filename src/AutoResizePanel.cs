/*
 * Lays out the on-screen panels seen by the panel camera. Awake looks up every sprite, text mesh
 * and collider by name, records the view's starting half-width as WSave, and then calls
 * UpdatePanel. UpdatePanel reads the camera's current half-height H and half-width W. It places
 * each element through one of the setPosPanel helpers, which take y as a fraction of H and x
 * either as a fraction of W or as a starting-layout offset rescaled by W/WSave. It also shows or
 * hides the ad buttons on the setting panel, following gEngine.isReadyUnityAds, and reflows that
 * panel's rows to match. Finally it sizes the three panel colliders from H and W, and because
 * UpdatePanel is public, each call recomputes everything from the current camera and flag.
 */
using UnityEngine;

public class AutoResizePanel : MonoBehaviour {
    /// <summary>
    /// Both values are fractions of H, so with H = 5 the bottom bar sits at y = -4.55 and the top
    /// bar at y = 4.45.
    /// </summary>
    private const float Y_DOWN_PANEL = -0.91f;
    private const float Y_UP_PANEL = 0.89f;

    private tk2dSprite Button_Options;
    private tk2dSprite Button_Pause;
    private tk2dSprite Button_Speed;
    private tk2dSprite Button_Wave;
    private tk2dSprite downBorder;

    private tk2dSprite Button_Flamethrower;
    private tk2dSprite Button_Howitzer;
    private tk2dSprite Button_Lightning;
    private tk2dSprite Button_MachineGun;
    private tk2dSprite Button_Nitrogen;
    private tk2dSprite Button_RocketLauncher;
    private tk2dTextMesh label_Flamethrower;
    private tk2dTextMesh label_Howitzer;
    private tk2dTextMesh label_Lightning;
    private tk2dTextMesh label_MachineGun;
    private tk2dTextMesh label_Nitrogen;
    private tk2dTextMesh label_RocketLauncher;

    private tk2dTextMesh Label_Health;
    private tk2dTextMesh Label_Info;
    private tk2dTextMesh Label_Money;
    private tk2dTextMesh Label_Wave;
    private tk2dTextMesh Label_Time;

    private tk2dSprite ButtonGetMoney;
    private tk2dSprite ButtonGetHealth;
    private tk2dTextMesh labelGetMoney;
    private tk2dTextMesh labelGetHealth;

    private tk2dSprite ButtonExitGame;
    private tk2dSprite ButtonExitGameSave;
    private tk2dSprite ButtonRestartLevel;
    private tk2dSprite ButtonResumeGame;
    private tk2dSprite Music_Button;
    private tk2dSprite Sound_Button;
    private tk2dSprite SettingPanel;

    private tk2dTextMesh labelExitGame;
    private tk2dTextMesh labelExitGameSave;
    private tk2dTextMesh labelRestartLevel;
    private tk2dTextMesh labelResumeGame;
    private tk2dTextMesh labelMusic;
    private tk2dTextMesh labelSound;

    private tk2dSprite UpPanel;

    private tk2dSprite RightBackground;
    private tk2dSprite Button_Nearest;
    private tk2dSprite Button_Sale;
    private tk2dSprite Button_Strong;
    private tk2dSprite Button_Upgrade;
    private tk2dSprite Button_Weak;
    private tk2dSprite Button_Activate;
    private tk2dSprite Plate;

    private tk2dSprite progressUpgrade;
    private tk2dSprite progressUpgradeBorder;

    private tk2dTextMesh labelTowerInfo;
    private tk2dTextMesh labelTowerName;
    private tk2dTextMesh labelNearest;
    private tk2dTextMesh labelSale;
    private tk2dTextMesh labelStrong;
    private tk2dTextMesh labelUpgrade;
    private tk2dTextMesh labelWeak;
    private tk2dTextMesh labelActivate;

    private BoxCollider ColliderDownPanel;
    private BoxCollider ColliderUpPanel;
    private BoxCollider ColliderRightPanel;

    /// <summary>
    /// Half-width of the view captured once in Awake and never updated. setPosPanelStatic
    /// multiplies x by W/WSave, so a layout written for the starting view stretches with later
    /// width changes; while the width is unchanged, the ratio is 1 and x is used as given.
    /// </summary>
    private float WSave;

    private Camera panelCamera;
    private gameEngine gEngine;

    /// <summary>
    /// Current half-height and half-width, refreshed at the start of each UpdatePanel run. The
    /// setPosPanel helpers read them, so they are only meaningful after UpdatePanel has set them.
    /// </summary>
    private float H;
    private float W;

    /// <summary>
    /// Although these are public, Awake overwrites both with 1.2 before the first layout. Panel
    /// children are placed at these values minus 0.1 (buttons) and minus 0.2 (labels and the
    /// progress border).
    /// </summary>
    public float Z_SETTING_PANEL;
    public float Z_RIGHT_PANEL;
	void Awake () {
        // Each lookup is by exact name or tag. GameObject.Find returns null for missing or
        // inactive objects, and the following GetComponent call then throws, so all of these
        // objects must exist and be active when Awake runs.
        panelCamera = GameObject.FindGameObjectWithTag("PanelCamera").GetComponent<Camera>();

        this.RightBackground = GameObject.Find("RightBackground").GetComponent<tk2dSprite>();

        this.Button_Nearest = GameObject.Find("Button_Nearest").GetComponent<tk2dSprite>();
        this.Button_Sale = GameObject.Find("Button_Sale").GetComponent<tk2dSprite>();
        this.Button_Strong = GameObject.Find("Button_Strong").GetComponent<tk2dSprite>();
        this.Button_Upgrade = GameObject.Find("Button_Upgrade").GetComponent<tk2dSprite>();
        this.Button_Weak = GameObject.Find("Button_Weak").GetComponent<tk2dSprite>();
        this.Button_Activate = GameObject.Find("Button_Activate").GetComponent<tk2dSprite>();
        this.Plate = GameObject.Find("Plate").GetComponent<tk2dSprite>();

        this.progressUpgrade = GameObject.Find("progressUpgrade").GetComponent<tk2dSprite>();
        this.progressUpgradeBorder = GameObject.Find("progressUpgradeBorder").GetComponent<tk2dSprite>();

        labelTowerInfo = GameObject.Find("labelTowerInfo").GetComponent<tk2dTextMesh>();
        labelTowerName = GameObject.Find("labelTowerName").GetComponent<tk2dTextMesh>();
        labelNearest = GameObject.Find("labelNearest").GetComponent<tk2dTextMesh>();
        labelSale = GameObject.Find("labelSale").GetComponent<tk2dTextMesh>();
        labelStrong = GameObject.Find("labelStrong").GetComponent<tk2dTextMesh>();
        labelUpgrade = GameObject.Find("labelUpgrade").GetComponent<tk2dTextMesh>();
        labelWeak = GameObject.Find("labelWeak").GetComponent<tk2dTextMesh>();
        labelActivate = GameObject.Find("labelActivate").GetComponent<tk2dTextMesh>();

        SettingPanel = GameObject.Find("SettingPanel").GetComponent<tk2dSprite>();
        ButtonExitGame = GameObject.Find("ButtonExitGame").GetComponent<tk2dSprite>();
        ButtonExitGameSave = GameObject.Find("ButtonExitGameSave").GetComponent<tk2dSprite>();
        ButtonRestartLevel = GameObject.Find("ButtonRestartLevel").GetComponent<tk2dSprite>();
        ButtonResumeGame = GameObject.Find("ButtonResumeGame").GetComponent<tk2dSprite>();
        Music_Button = GameObject.Find("Music_Button").GetComponent<tk2dSprite>();
        Sound_Button = GameObject.Find("Sound_Button").GetComponent<tk2dSprite>();

        ButtonGetMoney = GameObject.Find("ButtonGetMoney").GetComponent<tk2dSprite>();
        ButtonGetHealth = GameObject.Find("ButtonGetHealth").GetComponent<tk2dSprite>();
        labelGetMoney = GameObject.Find("labelGetMoney").GetComponent<tk2dTextMesh>();
        labelGetHealth = GameObject.Find("labelGetHealth").GetComponent<tk2dTextMesh>();

        labelExitGame = GameObject.Find("labelExitGame").GetComponent<tk2dTextMesh>();
        labelExitGameSave = GameObject.Find("labelExitGameSave").GetComponent<tk2dTextMesh>();
        labelRestartLevel = GameObject.Find("labelRestartLevel").GetComponent<tk2dTextMesh>();
        labelResumeGame = GameObject.Find("labelResumeGame").GetComponent<tk2dTextMesh>();
        labelMusic = GameObject.Find("labelMusic").GetComponent<tk2dTextMesh>();
        labelSound = GameObject.Find("labelSound").GetComponent<tk2dTextMesh>();

        // The Engine-tagged object provides gEngine, whose ads flag UpdatePanel reads. It is also
        // assigned as the targetObject of both ad buttons' tk2dButton components.
        GameObject go = GameObject.FindGameObjectWithTag("Engine");
		gEngine = go.GetComponent<gameEngine>();
		//UnityAdsIntegration update script
		tk2dButton b = GameObject.Find("ButtonGetHealth").GetComponent<tk2dButton>();
		b.targetObject = go;
		tk2dButton b_1 = GameObject.Find("ButtonGetMoney").GetComponent<tk2dButton>();
		b_1.targetObject = go; 
		
		// The ad buttons and labels are hidden only after they have been found above, since Find
		// would not locate them once inactive. UpdatePanel shows them again if the ads flag is
		// set.
		ButtonGetMoney.gameObject.SetActive(false);
		ButtonGetHealth.gameObject.SetActive(false);
		labelGetMoney.gameObject.SetActive(false);
		labelGetHealth.gameObject.SetActive(false);

        this.Label_Time = GameObject.Find("Label_Time").GetComponent<tk2dTextMesh>();

        this.downBorder = GameObject.Find("downBorder").GetComponent<tk2dSprite>();

        this.Button_Options = GameObject.Find("Button_Options").GetComponent<tk2dSprite>();
        this.Button_Pause = GameObject.Find("Button_Pause").GetComponent<tk2dSprite>();
        this.Button_Speed = GameObject.Find("Button_Speed").GetComponent<tk2dSprite>();
        this.Button_Wave = GameObject.Find("Button_Wave").GetComponent<tk2dSprite>();

        this.Button_Flamethrower = GameObject.Find("Button_Flamethrower").GetComponent<tk2dSprite>();
        this.Button_Howitzer = GameObject.Find("Button_Howitzer").GetComponent<tk2dSprite>();
        this.Button_Lightning = GameObject.Find("Button_Lightning").GetComponent<tk2dSprite>();
        this.Button_MachineGun = GameObject.Find("Button_MachineGun").GetComponent<tk2dSprite>();
        this.Button_Nitrogen = GameObject.Find("Button_Nitrogen").GetComponent<tk2dSprite>();
        this.Button_RocketLauncher = GameObject.Find("Button_RocketLauncher").GetComponent<tk2dSprite>();

        this.UpPanel = GameObject.Find("UpPanel").GetComponent<tk2dSprite>();
        this.label_Flamethrower = GameObject.Find("label_Flamethrower").GetComponent<tk2dTextMesh>();
        this.label_Howitzer = GameObject.Find("label_Howitzer").GetComponent<tk2dTextMesh>();
        this.label_Lightning = GameObject.Find("label_Lightning").GetComponent<tk2dTextMesh>();
        this.label_MachineGun = GameObject.Find("label_MachineGun").GetComponent<tk2dTextMesh>();
        this.label_Nitrogen = GameObject.Find("label_Nitrogen").GetComponent<tk2dTextMesh>();
        this.label_RocketLauncher = GameObject.Find("label_RocketLauncher").GetComponent<tk2dTextMesh>();



        this.Label_Health = GameObject.Find("Label_Health").GetComponent<tk2dTextMesh>();
        this.Label_Info = GameObject.Find("Label_Info").GetComponent<tk2dTextMesh>();
        this.Label_Money = GameObject.Find("Label_Money").GetComponent<tk2dTextMesh>();
        this.Label_Wave = GameObject.Find("Label_Wave").GetComponent<tk2dTextMesh>();

        this.ColliderDownPanel = GameObject.Find("ColliderDownPanel").GetComponent<BoxCollider>();
        this.ColliderUpPanel = GameObject.Find("ColliderUpPanel").GetComponent<BoxCollider>();
        this.ColliderRightPanel = GameObject.Find("ColliderRightPanel").GetComponent<BoxCollider>();

        // For example, an orthographic size of 5 and an aspect of 16/9 give WSave ≈ 8.89. The Z
        // fields are set before UpdatePanel, because it reads them.
        WSave = panelCamera.orthographicSize * panelCamera.aspect;
        Z_SETTING_PANEL = 1.2f;
        Z_RIGHT_PANEL = 1.2f;

        // Runs the first layout once every reference is in place.
        UpdatePanel();
	}

    public void UpdatePanel() {

        // If the camera reference is null, nothing is moved.
        if (panelCamera == null) {
            return;
        }

        H = panelCamera.orthographicSize;
        W = H * panelCamera.aspect;

        // This is the x column for the right panel, 3.2 units in from the starting right edge;
        // with WSave 8.89 it is 5.69, and the background sits 0.5 further left at 5.19. The y
        // values stack the rows from 0.5648528 down to -0.69 of H.
        float rightOrder = WSave-3.2f;

        setPosPanelStatic(RightBackground, rightOrder-0.5f, 0, Z_RIGHT_PANEL);

        setPosPanelStatic(Plate, rightOrder, 0.5648528f, Z_RIGHT_PANEL-0.1f);
        setPosPanelStatic(Button_Sale, rightOrder, 0.25f, Z_RIGHT_PANEL-0.1f);
        setPosPanelStatic(progressUpgrade, rightOrder-0.08f, 0.12f, Z_RIGHT_PANEL-0.1f);
        setPosPanelStatic(progressUpgradeBorder, rightOrder-0.08f, 0.12f, Z_RIGHT_PANEL-0.2f);
        setPosPanelStatic(Button_Upgrade, rightOrder, -0.02f, Z_RIGHT_PANEL-0.1f);
        setPosPanelStatic(Button_Activate, rightOrder, -0.19f, Z_RIGHT_PANEL-0.1f);
        setPosPanelStatic(Button_Nearest, rightOrder, -0.37f, Z_RIGHT_PANEL-0.1f);
        setPosPanelStatic(Button_Strong, rightOrder, -0.53f, Z_RIGHT_PANEL-0.1f);
        setPosPanelStatic(Button_Weak, rightOrder, -0.69f, Z_RIGHT_PANEL-0.1f);

        // The tower name and info labels sit 3 units left of the column, while every button label
        // shares its button's x and y but is placed 0.1 further along z.
        setPosPanelStatic(labelTowerInfo, rightOrder-3f, 0.5f, Z_RIGHT_PANEL-0.2f);
        setPosPanelStatic(labelTowerName, rightOrder-3f, 0.65f, Z_RIGHT_PANEL-0.2f);
        setPosPanelStatic(labelSale, rightOrder, 0.25f, Z_RIGHT_PANEL-0.2f);
        setPosPanelStatic(labelUpgrade, rightOrder, -0.02f, Z_RIGHT_PANEL-0.2f);
        setPosPanelStatic(labelActivate, rightOrder, -0.19f, Z_RIGHT_PANEL-0.2f);
        setPosPanelStatic(labelNearest, rightOrder, -0.37f, Z_RIGHT_PANEL - 0.2f);
        setPosPanelStatic(labelStrong, rightOrder, -0.53f, Z_RIGHT_PANEL - 0.2f);
        setPosPanelStatic(labelWeak, rightOrder, -0.69f, Z_RIGHT_PANEL - 0.2f);

        //---Setting panel:
        setPosPanelStatic(SettingPanel, 0f, 0f, this.Z_SETTING_PANEL);
        
        // When ads are ready, all eight rows are shown, running from 0.7 down to -0.7 of H with
        // the two ad rows at the top. Otherwise the ad objects are hidden again, and the six
        // remaining rows are spread from 0.65 to -0.65 so there is no gap. Each label reuses its
        // button's y at Z_SETTING_PANEL - 0.2.
        if(gEngine.isReadyUnityAds){
			
			ButtonGetMoney.gameObject.SetActive(true);
			ButtonGetHealth.gameObject.SetActive(true);
			labelGetMoney.gameObject.SetActive(true);
			labelGetHealth.gameObject.SetActive(true);
			
			setPosPanelStatic(ButtonGetMoney, 0f, 0.7f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(ButtonGetHealth, 0f, 0.5f, this.Z_SETTING_PANEL - 0.1f);
			
	        setPosPanelStatic(ButtonResumeGame, 0f, 0.28f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(ButtonRestartLevel, 0f, 0.11f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(Music_Button, 0f, -0.11f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(Sound_Button, 0f, -0.28f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(ButtonExitGame, 0f, -0.5f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(ButtonExitGameSave, 0f, -0.7f, this.Z_SETTING_PANEL - 0.1f);
			
			setPosPanelStatic(labelGetMoney, 0f, 0.7f, this.Z_SETTING_PANEL- 0.2f);
	        setPosPanelStatic(labelGetHealth, 0f, 0.5f, this.Z_SETTING_PANEL - 0.2f);
			
	        setPosPanelStatic(labelResumeGame, 0f, 0.28f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelRestartLevel, 0f, 0.11f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelMusic, 0f, -0.11f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelSound, 0f, -0.28f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelExitGame, 0f, -0.5f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelExitGameSave, 0f, -0.7f, this.Z_SETTING_PANEL - 0.2f);
			
		}else{
			
			ButtonGetMoney.gameObject.SetActive(false);
			ButtonGetHealth.gameObject.SetActive(false);
			labelGetMoney.gameObject.SetActive(false);
			labelGetHealth.gameObject.SetActive(false);
			
	        setPosPanelStatic(ButtonResumeGame, 0f, 0.65f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(ButtonRestartLevel, 0f, 0.39f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(ButtonExitGame, 0f, -0.39f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(ButtonExitGameSave, 0f, -0.65f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(Music_Button, 0f, 0.13f, this.Z_SETTING_PANEL - 0.1f);
	        setPosPanelStatic(Sound_Button, 0f, -0.13f, this.Z_SETTING_PANEL - 0.1f);
	        
	        setPosPanelStatic(labelResumeGame, 0f, 0.65f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelRestartLevel, 0f, 0.39f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelExitGame, 0f, -0.39f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelExitGameSave, 0f, -0.65f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelMusic, 0f, 0.13f, this.Z_SETTING_PANEL - 0.2f);
	        setPosPanelStatic(labelSound, 0f, -0.13f, this.Z_SETTING_PANEL - 0.2f);
	        
		}
        
        //---Down panel:
        setPosPanel(downBorder, 0, Y_DOWN_PANEL, 1.1f);
        // The right-hand control group runs leftward from WSave - 1, with the wave button spaced
        // further out. With WSave 8.89 the x positions are Options 7.89, Speed 5.39, Pause 2.89
        // and Wave -0.61, before the W/WSave scaling.
        float order = WSave - 1;
        setPosPanelStatic(Button_Options, order, Y_DOWN_PANEL, 1f);
        setPosPanelStatic(Button_Speed, order-2.5f, Y_DOWN_PANEL, 1f);
        setPosPanelStatic(Button_Pause, order-5f, Y_DOWN_PANEL, 1f);
        setPosPanelStatic(Button_Wave, order-8.5f, Y_DOWN_PANEL, 1f);

        // The six tower buttons run rightward from -WSave + 1.5 in steps of 2.5, spanning 12.5
        // units; with WSave 8.89 that is -7.39 to 5.11. Each label shares its button's x, just
        // below at labelY and at z 0.5.
        order = -WSave+1.5f;
        setPosPanelStatic(Button_MachineGun, order, Y_DOWN_PANEL, 1f);
        setPosPanelStatic(Button_RocketLauncher, order + 2.5f, Y_DOWN_PANEL, 1f);
        setPosPanelStatic(Button_Nitrogen, order + 5f, Y_DOWN_PANEL, 1f);
        setPosPanelStatic(Button_Lightning, order + 7.5f, Y_DOWN_PANEL, 1f);
        setPosPanelStatic(Button_Flamethrower, order + 10f, Y_DOWN_PANEL, 1f);
        setPosPanelStatic(Button_Howitzer, order + 12.5f, Y_DOWN_PANEL, 1f);
		
		float labelY = -0.95000005f;
		setPosPanelStatic(this.label_MachineGun, order, labelY, 0.5f);
		setPosPanelStatic(this.label_RocketLauncher, order+2.5f, labelY, 0.5f);
		setPosPanelStatic(this.label_Nitrogen, order+5f, labelY, 0.5f);
		setPosPanelStatic(this.label_Lightning, order+7.5f, labelY, 0.5f);
		setPosPanelStatic(this.label_Flamethrower, order+10f, labelY, 0.5f);
		setPosPanelStatic(this.label_Howitzer, order+12.5f, labelY, 0.5f);

        // The top bar is centred and placed like the bottom bar, as fractions of W and H.
        setPosPanel(UpPanel, 0, Y_UP_PANEL, 1.1f);
                      
        // These x values are fixed offsets of the starting layout, independent of WSave and
        // changed only by the W/WSave scaling.
        setPosPanelStatic(Label_Health, -7.033315f , 0.93f, 0.5f);
        setPosPanelStatic(Label_Info, 7.44704f , 0.93f, 0.5f);
        setPosPanelStatic(Label_Money, -11.37742f , 0.93f, 0.5f);
        setPosPanelStatic(Label_Wave, -1.034311f, 0.93f, 0.5f);
        setPosPanelStatic(Label_Time, 13.2f, 0.93f, 0.5f);

        // The top and bottom colliders span the full view width (2W) and 0.18H in height. The
        // right collider is 0.68H wide and 2H tall, which is the full view height. With H = 5 and
        // W = 8.89 the bands are 17.78 by 0.9 and the right collider is 3.4 by 10.
        ColliderDownPanel.size = new Vector3(W * 2f, (H/10f)*1.8f, 0);
        ColliderUpPanel.size = new Vector3(W * 2f, (H / 10f) * 1.8f, 0);
        ColliderRightPanel.size = new Vector3((H / 10f) * 6.8f, (H / 10f) * 20f, 0);
    }
    /// <summary>
    /// Here x and y are fractions of the current half-width and half-height, so x = 1 is the right
    /// edge of the view and y = -1 is the bottom edge.
    /// </summary>
    void setPosPanel(tk2dSprite panelSprite, float x, float y, float z) {
        panelSprite.transform.localPosition = new Vector3(x*W, y*H, z);
    }
    /// <summary>
    /// This is the same placement as the sprite overload, followed by a Commit call on the text
    /// mesh.
    /// </summary>
    void setPosPanel(tk2dTextMesh panelSpriteText, float x, float y, float z)
    {
        panelSpriteText.transform.localPosition = new Vector3(x * W, y * H, z);
        panelSpriteText.Commit();
    }
    /// <summary>
    /// Here x is a position in the starting layout, scaled by W/WSave, while y is a fraction of H.
    /// For example, with WSave 8.89 and a later W of 10, x = 5.69 becomes about 6.40.
    /// </summary>
    void setPosPanelStatic(tk2dSprite panelSprite, float x, float y, float z)
    {
        panelSprite.transform.localPosition = new Vector3(x*(W/WSave), y*H, z);
    }

    /// <summary>
    /// This is the text-mesh form of the static placement, with Commit called after the move, as in
    /// the other text overload.
    /// </summary>
    void setPosPanelStatic(tk2dTextMesh panelSpriteText, float x, float y, float z)
    {
        panelSpriteText.transform.localPosition = new Vector3(x * (W/WSave), y * H, z);
        panelSpriteText.Commit();
    }
}
