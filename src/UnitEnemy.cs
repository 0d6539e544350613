using UnityEngine;

/// <summary>
/// An enemy walking (or flying) one route of LevelData.PathMap. It moves in map points (centerFloat)
/// once per FixedUpdate; world position is those points divided by scalePoints.
/// </summary>
public class UnitEnemy : MonoBehaviour {
	private const float Z_LAYER_UNIT            = -1.0f;
	private const float Z_LAYER_UNIT_AIR        = -7.0f;
	private const int UNIT_TYPE_1               = 1;
	private const int UNIT_TYPE_2               = 2;
	private const int UNIT_TYPE_19              = 19;
	private const int UNIT_TYPE_24              = 24;
	// The burn takes flameTimeDamage once every FLAME_INTERVAL fixed frames.
	private const int FLAME_INTERVAL            = 5;
	private static readonly Color COLOR_ICE     = new Color(0.6f, 0.8f, 1.0f, 1.0f);

	public int UnitType;
	public int unitNumber;
	public int selectedPath;
	public int selectedPathRandom;

	public float HealthFull;
	public float HealthCurrent;
	public float width;
	public float height;
	public float Velosity;
	public float MaxVelosity;
	public bool isAir;
	public bool isAnimated;
	public int score;
	public string imageName;

	public tk2dSprite sprite;
	public ProgressBarHealth progressBar;
	public SoundExplosion soundExplosion;
	public Transform myTransform;

	public Vector2 centerFloat;
	public Vector2 TargetCoordinateFloat;
	public float direction;

	public int delayCounter                     = 0;
	public float delayFactorCurrent             = 1.0f;
	public int flameTimeCounter                 = 0;
	public int flameTime                        = 0;
	public float flameTimeDamage                = 0.0f;
	public int counter                          = 0;
	public int counterAir                       = 0;
	public int typeSourceUnit                   = 0;
	public float randDamage                     = 0.0f;
	public float weaponPowerWarning             = 0.0f;
	public bool isRemove                        = false;
	public bool isDelete                        = false;

	gameEngine gEngine;
	LevelData levelData;
	DataManager dataManager;
	int money;
	int damage;
	bool isFlame                                = false;

	/// <summary>
	/// Called by gameEngine.createUnitEnemy once the parent (the engine) and UnitType, unitNumber,
	/// selectedPath and selectedPathRandom are set.
	/// </summary>
	public void Init() {
		myTransform          = transform;
		gEngine              = transform.parent.GetComponent<gameEngine>();
		levelData            = gEngine.GetComponent<LevelData>();
		dataManager          = gEngine.dataManager;

		LevelData.UNIT_ENEMY_DATA data = levelData.unitEnemyData[UnitType];
		HealthFull           = data.Health * dataManager.levelDifficultyValue;
		HealthCurrent        = HealthFull;
		MaxVelosity          = data.Velosity;
		Velosity             = MaxVelosity;
		width                = data.width;
		height               = data.height;
		score                = data.score;
		money                = data.money;
		damage               = data.damage;
		imageName            = data.imageName;
		isAnimated           = data.isAnimated;
		isAir                = data.isAir;

		// Animated units play the clip named imageName; the sprite shows imageName in any case.
		sprite.spriteId      = sprite.GetSpriteIdByName(imageName);
		if(isAnimated && sprite is tk2dAnimatedSprite) {
			((tk2dAnimatedSprite)sprite).Play(imageName);
		}

		Vector2[] points     = levelData.PathMap[selectedPath, selectedPathRandom].PointsPath;
		centerFloat          = points[0];
		TargetCoordinateFloat = points.Length > 1 ? points[1] : points[0];
		setDirectionPosition();
	}

	void Start() {
		// A unit left by another one (createUnitOfUnit) starts already hurt.
		if(randDamage > 0) {
			float d    = randDamage;
			randDamage = 0;
			SubHealthUnitEnemy(d);
		}
	}

	void setDirectionPosition() {
		Vector2 d = TargetCoordinateFloat - centerFloat;
		if(d.sqrMagnitude > 0.0001f) {
			direction = gEngine.GetAngle(d.x , d.y);
		}
		myTransform.eulerAngles = new Vector3(0.0f , 0.0f , (direction * Mathf.Rad2Deg) + 180.0f);
		myTransform.position    = new Vector3(centerFloat.x / gEngine.scalePoints , centerFloat.y / gEngine.scalePoints , isAir ? Z_LAYER_UNIT_AIR : Z_LAYER_UNIT);
	}

	void FixedUpdate() {
		if(isRemove || !gEngine.isInitEngine || gEngine.isPause || gEngine.isOptions || gEngine.isEndLevel) {
			return;
		}
		counter++;
		if(isAir) {
			counterAir++;
		}

		// Frozen: slowed to MaxVelosity x delayFactorCurrent until delayCounter runs out.
		if(delayCounter > 0) {
			delayCounter--;
			Velosity = MaxVelosity * delayFactorCurrent;
			if(delayCounter == 0) {
				Velosity = MaxVelosity;
				animationICESprite();
			}
		}

		if(isFlame) {
			flameTimeCounter++;
			if(flameTimeCounter >= flameTime) {
				isFlame = false;
			}
			if(counter % FLAME_INTERVAL == 0) {
				SubHealthUnitEnemy(flameTimeDamage);
				if(isRemove) {
					return;
				}
			}
		}

		centerFloat = Vector2.MoveTowards(centerFloat , TargetCoordinateFloat , Velosity);
		if(centerFloat == TargetCoordinateFloat) {
			// The save keeps no point index, so the next point follows from the target: the
			// route point nearest to it (the last of equals, so a repeated point is passed).
			Vector2[] points = levelData.PathMap[selectedPath, selectedPathRandom].PointsPath;
			int index        = 0;
			for(int i = 1; i < points.Length; i++) {
				if((points[i] - TargetCoordinateFloat).sqrMagnitude <= (points[index] - TargetCoordinateFloat).sqrMagnitude) {
					index = i;
				}
			}
			if(index + 1 >= points.Length) {
				// Through to the end of its route: it costs health and pays nothing.
				isDelete = true;
				isRemove = true;
				gEngine.SendMessage("SubHealth" , damage);
				gEngine.clearUnitEnemyArray(this);
				Destroy(gameObject);
				return;
			}
			TargetCoordinateFloat = points[index + 1];
		}
		setDirectionPosition();
	}

	/// <summary>
	/// Starts or carries on a burn: flameTimeDamage every FLAME_INTERVAL frames until
	/// flameTimeCounter reaches flameTime (the flamethrower sets both before calling).
	/// </summary>
	public void flameTowerDamage() {
		isFlame = flameTimeCounter < flameTime;
	}

	/// <summary>
	/// The frozen look (a light blue tint) while delayCounter lasts, the plain sprite after.
	/// </summary>
	public void animationICESprite() {
		sprite.color = delayCounter > 0 ? COLOR_ICE : Color.white;
	}

	/// <summary>
	/// Reached by SendMessage from Weapon and the towers (typeSourceUnit set first).
	/// </summary>
	public void SubHealthUnitEnemy(float damageValue) {
		if(isRemove) {
			return;
		}
		HealthCurrent = Mathf.Max(HealthCurrent - damageValue , 0.0f);

		GetComponent<HealthProgressBar>().isShow = true;
		progressBar.gameObject.SetActive(true);
		progressBar.progress = HealthCurrent / HealthFull;
		progressBar.time     = Time.time + 2.0f;
		progressBar.ShowProgress();

		if(HealthCurrent > 0) {
			return;
		}
		isRemove = true;

		Explosion.EXPLOSION_DATA explosionData;
		explosionData.position    = centerFloat;
		explosionData.typeOfUnit  = UnitType;
		explosionData.typeOfTower = typeSourceUnit;
		gEngine.explosion.setExplosionDestroy(explosionData);

		gEngine.SendMessage("AddMoneyCount" , money);
		gEngine.scores += score;

		// Vehicles 19..24 carry infantry: 2 to 4 soldiers of type 1 or 2 jump out.
		if(UnitType >= UNIT_TYPE_19 && UnitType <= UNIT_TYPE_24) {
			gEngine.createUnitOfUnit(this , Random.Range(UNIT_TYPE_1 , UNIT_TYPE_2 + 1) , Random.Range(2 , 5));
		}

		if(soundExplosion != null && dataManager.isSound) {
			soundExplosion.isWeapon = false;
			soundExplosion.playSoundExplosion(UnitType);
		}

		gEngine.clearUnitEnemyArray(this);
		Destroy(gameObject);
	}
}
