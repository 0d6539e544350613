using UnityEngine;

/// <summary>
/// A tower on the map, a child of the engine object. It is built and upgraded over timed runs,
/// picks a target each fixed frame and fires at it. All game timing counts fixed frames, and a
/// second is TIMEOUT_GAME_FRAME of them, as gameEngine's countdown counts.
/// </summary>
public class Tower : MonoBehaviour {
	const int TIMEOUT_GAME_FRAME = 30;
	const int UPGRADE_STATUS_FREE = 0;
	const int UPGRADE_STATUS_BEGIN = 1;
	const int UPGRADE_STATUS_PROCESS = 2;
	const float COEFFICIENT_SALE = 0.7f;
	const float COEFFICIENT_PRICE_UPGRADE = 2.0f;
	const float COEFFICIENT_FIRE_RADIUS = 1.1f;
	const float COEFFICIENT_FIRE_RADIUS_WEAPON = COEFFICIENT_FIRE_RADIUS;
	const float COEFFICIENT_POWER = 2.0f;
	const float COEFFICIENT_TIME_ICE_FLAME = 2.0f;
	const float TIME_WAIT_UPGRADE = 2.0f;
	const int TYPE_SEARCH_TARGET_DISTANCE = 1;
	const int TYPE_SEARCH_TARGET_STRONG = 2;
	const int TYPE_SEARCH_TARGET_WEAK = 3;
	const int TOWER_TYPE_BASE = 100;
	const int TOWER_MACHINE_GUN = TOWER_TYPE_BASE + 1;
	const int TOWER_ROCKET_LAUNCHER = TOWER_TYPE_BASE + 2;
	const int TOWER_NITROGEN = TOWER_TYPE_BASE + 3;
	const int TOWER_LIGHTNING = TOWER_TYPE_BASE + 4;
	const int TOWER_FLAMETHROWER = TOWER_TYPE_BASE + 5;
	const int TOWER_HOWITZER = TOWER_TYPE_BASE + 6;
	// A frozen unit moves at this share of its speed.
	const float ICE_DELAY_FACTOR = 0.4f;

	public int UnitType;
	public int mountNumberPrefab;
	public string UnitName;
	public bool isInitComplete = false;
	public Vector2 centerFloat;
	public float Price;
	public float PriceUpgrade;
	public int UpgradeStage = -1;
	public int MaxUpgradeValue;
	public int isUpgrade = UPGRADE_STATUS_FREE;
	public bool isEnable = false;
	public bool isDelete = false;
	public bool isRemove = false;
	public bool isBusy = false;
	public bool isRotate = false;
	public bool isShowRadius = false;
	public bool isEnableAbility = false;
	public int counterAbilityProgress;
	public int MaxCounterAbilityProgress;
	public int counterAbility;
	public int MaxCounterAbility;
	public int typeSearchTarget = TYPE_SEARCH_TARGET_DISTANCE;
	public int PowerView;
	public float PowerCurrent;
	public float FireRadius;
	public float FireRadiusWeapon;
	public float PowerRadius;
	public float baseRadius;
	public float WeaponVelosity;
	public string weaponImageName = string.Empty;
	public int FireInterval;
	public int TimeIceFlame;
	public int FireInterval_SAVE;
	public int TimeIceFlame_SAVE;
	public float PowerCurrent__SAVE;
	public int counterUpdateProgress;
	public int maxUpdateProgress;
	public int countTimer;
	public int FireCounter;
	public int currentPipe;
	public float direction;
	public float angleTower;
	public float spriteAngleTower;
	public Transform myTransform;
	public tk2dTextMesh labelUpgradeStatus;
	public tk2dSprite spriteTower;
	public tk2dSprite spriteMount;
	public GameObject effectFire;
	public GameObject weaponPrefab;
	public Color radarSuccess = new Color(0.2f, 1.0f, 0.2f, 0.35f);
	public Color radarError = new Color(1.0f, 0.2f, 0.2f, 0.35f);

	gameEngine gEngine;
	GameObject radar;
	GameObject radarLine;
	Camera cameraPanel;

	/// <summary>
	/// Called by the engine once UnitType, mountNumberPrefab and the parent are set. The prices
	/// match the engine's button prices iPrice1..6.
	/// </summary>
	public void Init() {
		gEngine = transform.parent.GetComponent<gameEngine>();
		myTransform = transform;
		cameraPanel = GameObject.FindGameObjectWithTag("PanelCamera").GetComponent<Camera>();
		// Art numbering follows the engine's tower icons: nitrogen is art 4, lightning art 3.
		int art = UnitType - TOWER_TYPE_BASE;
		switch(UnitType) {
			//                           name             price  power  range  splash falloff speed  interval ice/flame
			case TOWER_MACHINE_GUN:     setStats("Machine gun",      20,  10f, 180f,   0f,   0f,   0f,  5,  0); break;
			case TOWER_ROCKET_LAUNCHER: setStats("Rocket launcher",  50,  40f, 220f,  40f,  50f, 300f, 25,  0); weaponImageName = "rocket"; break;
			case TOWER_NITROGEN:        setStats("Nitrogen",         30,   4f, 170f,   0f,   0f,   0f, 10, 40); art = 4; break;
			case TOWER_LIGHTNING:       setStats("Lightning",        60,  30f, 200f,   0f,   0f,   0f, 15,  0); art = 3; break;
			case TOWER_FLAMETHROWER:    setStats("Flamethrower",    120,   6f, 150f,   0f,   0f,   0f,  4, 50); break;
			case TOWER_HOWITZER:        setStats("Howitzer",        200,  80f, 260f,  70f,  85f, 250f, 40,  0); weaponImageName = "shell"; break;
		}
		PriceUpgrade = Price;
		MaxUpgradeValue = 3;
		PowerView = (int)PowerCurrent;
		baseRadius = 40f;
		MaxCounterAbility = 150;
		MaxCounterAbilityProgress = 750;
		typeSearchTarget = TYPE_SEARCH_TARGET_DISTANCE;
		UpgradeStage = -1;
		spriteTower.spriteId = spriteTower.GetSpriteIdByName("tower" + art);
		spriteMount.spriteId = spriteMount.GetSpriteIdByName("tower_mount" + mountNumberPrefab);
		tk2dButton button = spriteTower.GetComponent<tk2dButton>();
		button.targetObject = gEngine.gameObject;
		button.messageName = "selectedTowerHandler";
		radar = (GameObject)Instantiate(gEngine.RadarTowerPrefab, myTransform.position, Quaternion.identity);
		radar.transform.parent = myTransform;
		radarLine = (GameObject)Instantiate(gEngine.RadarLineTowerPrefab, myTransform.position, Quaternion.identity);
		radarLine.transform.parent = myTransform;
		setTowerRadius();
		setTowerBaseRadius();
		setTowerRadiusColor(radarSuccess);
		// The tower is being placed, so its rings show.
		isShowRadius = true;
		isInitComplete = true;
	}

	void setStats(string name, float price, float power, float fireRadius, float radiusWeapon, float powerRadius, float velosity, int interval, int iceFlame) {
		UnitName = name;
		Price = price;
		PowerCurrent = power;
		FireRadius = fireRadius;
		FireRadiusWeapon = radiusWeapon;
		PowerRadius = powerRadius;
		WeaponVelosity = velosity;
		FireInterval = interval;
		TimeIceFlame = iceFlame;
	}

	/// <summary>
	/// The ring sprites have radius 1 world unit (scalePoints map points) at scale 1.
	/// </summary>
	public void setTowerRadius() {
		float s = FireRadius / gEngine.scalePoints;
		radar.transform.localScale = new Vector3(s, s, 1f);
	}

	public void setTowerBaseRadius() {
		float s = baseRadius / gEngine.scalePoints;
		radarLine.transform.localScale = new Vector3(s, s, 1f);
	}

	public void setTowerRadiusColor(Color c) {
		radar.GetComponent<tk2dSprite>().color = c;
		radarLine.GetComponent<tk2dSprite>().color = c;
	}

	/// <summary>
	/// One stage up. Stage 0 is the finished construction and keeps the base stats; each later
	/// stage multiplies them and adds the paid upgrade price to Price.
	/// </summary>
	public void upgradeTower() {
		UpgradeStage++;
		if(UpgradeStage > 0) {
			PowerCurrent *= COEFFICIENT_POWER;
			PowerView = (int)(PowerView * COEFFICIENT_POWER);
			FireRadius *= COEFFICIENT_FIRE_RADIUS;
			FireRadiusWeapon *= COEFFICIENT_FIRE_RADIUS_WEAPON;
			PowerRadius *= COEFFICIENT_FIRE_RADIUS_WEAPON;
			TimeIceFlame = (int)(TimeIceFlame * COEFFICIENT_TIME_ICE_FLAME);
			Price += PriceUpgrade;
			PriceUpgrade *= COEFFICIENT_PRICE_UPGRADE;
		}
	}

	/// <summary>
	/// HELLFIRE: a faster, stronger run of MaxCounterAbility frames, then a recharge of
	/// MaxCounterAbilityProgress frames. The recharge counter is full from the start, so the panel
	/// reads 0% until the recharge counts down.
	/// </summary>
	public void setTowerAbility() {
		FireInterval_SAVE = FireInterval;
		PowerCurrent__SAVE = PowerCurrent;
		TimeIceFlame_SAVE = TimeIceFlame;
		FireInterval = Mathf.Max(1, FireInterval / 3);
		PowerCurrent *= 2f;
		TimeIceFlame *= 2;
		isEnableAbility = true;
		counterAbility = MaxCounterAbility;
		counterAbilityProgress = MaxCounterAbilityProgress;
		isShowRadius = false;
	}

	public void eraseTower() {
		gEngine.SendMessage("AddMoneyCount", (int)(Price * COEFFICIENT_SALE));
		for(int i = 0; i < gEngine.arrayTower.Length; i++) {
			if(gEngine.arrayTower[i] == this) {
				gEngine.arrayTower[i] = null;
			}
		}
		isRemove = true;
		Destroy(gameObject);
	}

	void Update() {
		if(!isInitComplete) {
			return;
		}
		if(radar.activeSelf != isShowRadius) {
			radar.SetActive(isShowRadius);
			radarLine.SetActive(isShowRadius);
		}
		// A tap away from the tower and off the panels ends the selection. A tap on a panel keeps
		// it, so the panel's buttons still find selectedTower.
		if(Input.GetMouseButtonDown(0) && gEngine.selectedTower == this) {
			RaycastHit hit;
			if(spriteTower.GetComponent<BoxCollider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1e8f)) {
				return;
			}
			if(Physics.Raycast(cameraPanel.ScreenPointToRay(Input.mousePosition), out hit)) {
				return;
			}
			isShowRadius = false;
			gEngine.selectedTower = null;
			gEngine.rightPanelHide();
		}
	}

	void FixedUpdate() {
		if(!isInitComplete || gEngine.isPause || gEngine.isOptions || gEngine.isEndLevel || !gEngine.isInitEngine) {
			return;
		}
		updateUpgrade();
		updateAbility();
		if(isEnable && UpgradeStage >= 0 && !isBusy) {
			updateFire();
		}
	}

	/// <summary>
	/// Construction takes TIME_WAIT_UPGRADE seconds; an upgrade from stage s takes 2^(s+2)
	/// seconds, as ShowTowerInfo announces.
	/// </summary>
	void updateUpgrade() {
		if(isUpgrade == UPGRADE_STATUS_BEGIN) {
			isUpgrade = UPGRADE_STATUS_PROCESS;
			isBusy = true;
			counterUpdateProgress = 0;
			float seconds = UpgradeStage < 0 ? TIME_WAIT_UPGRADE : Mathf.Pow(2, UpgradeStage + 2);
			maxUpdateProgress = (int)(seconds * TIMEOUT_GAME_FRAME);
			isShowRadius = false;
			if(gEngine.selectedTower == this) {
				gEngine.selectedTower = null;
				gEngine.rightPanelHide();
			}
		}
		if(isUpgrade != UPGRADE_STATUS_PROCESS) {
			return;
		}
		counterUpdateProgress++;
		if(counterUpdateProgress < maxUpdateProgress) {
			labelUpgradeStatus.text = (counterUpdateProgress * 100 / maxUpdateProgress).ToString() + "%";
			labelUpgradeStatus.Commit();
			return;
		}
		upgradeTower();
		setTowerRadius();
		isBusy = false;
		isUpgrade = UPGRADE_STATUS_FREE;
		labelUpgradeStatus.text = string.Empty;
		labelUpgradeStatus.Commit();
		gEngine.SendMessage("upgradeCompleteHandler", this);
	}

	void updateAbility() {
		if(isEnableAbility) {
			counterAbility--;
			if(counterAbility <= 0) {
				counterAbility = 0;
				FireInterval = FireInterval_SAVE;
				PowerCurrent = PowerCurrent__SAVE;
				TimeIceFlame = TimeIceFlame_SAVE;
				isEnableAbility = false;
				counterAbilityProgress = MaxCounterAbilityProgress;
			}
		} else if(counterAbilityProgress > 0) {
			counterAbilityProgress--;
			if(counterAbilityProgress == 0) {
				gEngine.SendMessage("ActivateComplete", this);
			}
		}
	}

	/// <summary>
	/// Best unit of arr within FireRadius by typeSearchTarget, compared with best found so far.
	/// Units whose health is already spent by shots in flight are skipped.
	/// </summary>
	UnitEnemy searchTarget(UnitEnemy[] arr, UnitEnemy best) {
		for(int i = 0; i < arr.Length; i++) {
			UnitEnemy u = arr[i];
			if(u == null || u.isRemove || u.HealthCurrent - u.weaponPowerWarning <= 0) {
				continue;
			}
			float r = Vector2.Distance(centerFloat, u.centerFloat);
			if(r > FireRadius) {
				continue;
			}
			if(best == null
				|| (typeSearchTarget == TYPE_SEARCH_TARGET_DISTANCE && r < Vector2.Distance(centerFloat, best.centerFloat))
				|| (typeSearchTarget == TYPE_SEARCH_TARGET_STRONG && u.HealthCurrent > best.HealthCurrent)
				|| (typeSearchTarget == TYPE_SEARCH_TARGET_WEAK && u.HealthCurrent < best.HealthCurrent)) {
				best = u;
			}
		}
		return best;
	}

	void updateFire() {
		UnitEnemy target = searchTarget(gEngine.arrayUnitEnemy, null);
		// Air units are reached by the machine gun, the rocket launcher and lightning only; shells,
		// nitrogen and flames stay on the ground.
		if(UnitType == TOWER_MACHINE_GUN || UnitType == TOWER_ROCKET_LAUNCHER || UnitType == TOWER_LIGHTNING) {
			target = searchTarget(gEngine.arrayUnitEnemyAir, target);
		}
		if(countTimer < FireInterval) {
			countTimer++;
		}
		if(target == null) {
			isRotate = false;
			return;
		}
		Vector2 d = target.centerFloat - centerFloat;
		direction = gEngine.GetAngle(d.x, d.y);
		angleTower = direction * Mathf.Rad2Deg;
		spriteAngleTower = angleTower + 180.0f;
		myTransform.eulerAngles = new Vector3(0, 0, spriteAngleTower);
		// The mount and the label stay upright while the tower turns.
		spriteMount.transform.rotation = Quaternion.identity;
		labelUpgradeStatus.transform.rotation = Quaternion.identity;
		isRotate = true;
		if(countTimer < FireInterval) {
			return;
		}
		countTimer = 0;
		FireCounter++;
		currentPipe = 1 - currentPipe;
		effectFire.SetActive(true);

		if(UnitType == TOWER_ROCKET_LAUNCHER || UnitType == TOWER_HOWITZER) {
			GameObject go = (GameObject)Instantiate(weaponPrefab, myTransform.position, Quaternion.identity);
			go.transform.parent = myTransform;
			Weapon weapon = go.GetComponent<Weapon>();
			weapon.tower = this;
			weapon.centerFloat = centerFloat;
			weapon.TargetCoordinateFloat = target.centerFloat;
			weapon.unitEnemyTarget = target;
			gEngine.setWeaponArray(weapon);
			// Only the homing rocket takes the warning back when it hits; a shell lands on a point
			// and its splash skips units whose warning covers their health, so it raises none.
			if(UnitType == TOWER_ROCKET_LAUNCHER) {
				target.weaponPowerWarning += PowerCurrent;
			}
			return;
		}
		target.typeSourceUnit = UnitType;
		target.SendMessage("SubHealthUnitEnemy", PowerCurrent);
		if(UnitType == TOWER_MACHINE_GUN && gEngine.dataManager.isSound) {
			int r = Random.Range(0, 3);
			gEngine.towerFx.PlayOneShot(r == 0 ? gEngine.SOUND_RICOCHET1 : (r == 1 ? gEngine.SOUND_RICOCHET2 : gEngine.SOUND_RICOCHET3));
		}
		if(target.isRemove) {
			return;
		}
		if(UnitType == TOWER_NITROGEN) {
			target.delayCounter = TimeIceFlame;
			target.delayFactorCurrent = ICE_DELAY_FACTOR;
			target.animationICESprite();
		} else if(UnitType == TOWER_FLAMETHROWER) {
			target.flameTime = TimeIceFlame;
			target.flameTimeCounter = 0;
			target.flameTimeDamage = PowerCurrent / 4f;
			target.flameTowerDamage();
		}
	}
}
