/*
 * Moves one tower projectile in point coordinates toward a target, then applies direct and splash
 * damage to enemies. It then hands off to explosion, sound and scorch-mark effects and destroys
 * itself once its particles and sounds have finished. Start copies speed, power and radii from the
 * owning tower and picks homing, trails and a random launch sound by tower type. On frames that
 * are not paused, Update calls WeaponUpdate, which runs updateWeaponCoordinate and then
 * checkWeaponTarget; a hit sets isRemove, and removeWeapon then runs once, guarded by isDestroy.
 * The engine's fire and explosion sound counters are raised here and lowered in OnDestroy only
 * when this instance raised them.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	/// <summary>
	/// Tolerance for the near-vertical case in GetAngle, the arrival slack in checkWeaponTarget and
	/// the splash health filter.
	/// </summary>
	private const float EPSILON = 0.0001f;
	private const float M_PI = 3.14159265f;
	private const float M_PI_2 = 1.57079632f;

    /// <summary>
    /// Compared against tower.UnitType; only the rocket launcher and howitzer get special handling
    /// in this class.
    /// </summary>
    private const int TOWER_TYPE_BASE           = 100;
    private const int TOWER_MACHINE_GUN         = 101;
    private const int TOWER_ROCKET_LAUNCHER     = 102;
    private const int TOWER_NITROGEN            = 103;
    private const int TOWER_LIGHTNING           = 104;
    private const int TOWER_FLAMETHROWER        = 105;
    private const int TOWER_HOWITZER            = 106;

    /// <summary>
    /// Transform depths; this class uses Z_LAYER_WEAPON while flying and Z_LAYER_MAP for the
    /// howitzer scorch mark.
    /// </summary>
    private const float Z_LAYER_MAP             = 0.0f;
    private const float Z_LAYER_BLOOD           = 0.0f;
    private const float Z_LAYER_UNIT            = -1.0f;
    private const float Z_LAYER_SPARKS          = -2.0f;
    private const float Z_LAYER_TOWER_MOUNT     = -2.0f;
    private const float Z_LAYER_TOWER_FLAMETHROWER = -3.0f;
    private const float Z_LAYER_TOWER           = -4.0f;
    private const float Z_LAYER_MAP_TREES       = -5.0f;
    private const float Z_LAYER_UNIT_AIR_SHADOW = -6.0f;
    private const float Z_LAYER_UNIT_AIR        = -7.0f;
    private const float Z_LAYER_WEAPON          = -7.0f;
    private const float Z_LAYER_EXPLOSION       = -8.0f;

    /// <summary>
    /// Indices into particleEffect, so Start relies on GetComponentsInChildren returning the flame
    /// emitter first and the smoke emitter second.
    /// </summary>
    private const int PARTICLE_FLAME            = 0;
    private const int PARTICLE_SMOKE            = 1;

	public gameEngine gEngine;

	/// <summary>
	/// Homing shots retarget each frame to unitEnemyTarget's current centre; the others fly to a
	/// fixed TargetCoordinateFloat.
	/// </summary>
	bool isHoming                               = false;
	/// <summary>
	/// Position in points; the transform position is this divided by scalePoints.
	/// </summary>
	public Vector2 centerFloat;
	public Vector2 TargetCoordinateFloat;
	float direction;
	/// <summary>
	/// Holds the tower's speed only until the first update; after that it is this frame's step
	/// distance, which also serves as the arrival tolerance.
	/// </summary>
	public float Velosity;

	int UnitType;
	float FireRadius;
	int TargetIndex;
	public float Power;
	float PowerRadius;

	public tk2dSprite sprite;
	public float alphaSprite                    = 1.0f;
	/// <summary>
	/// isRemove marks a finished flight; isDestroy marks that removeWeapon has already run.
	/// </summary>
	public bool isRemove                        = false;
	public bool isDestroy                       = false;
	int typeSourceUnit;
    Transform myTransform;

	float scalePoints;
    public Tower tower;
	public UnitEnemy unitEnemyTarget;
    ParticleEmitter[] particleEffect            = null;
    Vector3 flameTrailOffset;
    Vector3 smokeTrailOffset;

    public AudioClip Rocket_launch_01;
    public AudioClip Rocket_launch_02;
    public AudioClip Rocket_launch_03;
    public AudioClip Rocket_launch_04;
    public AudioClip Rocket_launch_05;

    public AudioClip Howitzer1;
    public AudioClip Howitzer2;
    public AudioClip Howitzer3;
    public AudioClip Howitzer4;

    AudioSource sndFX;

	/// <summary>
	/// Set by setBlackDestroy; a nonzero value makes Update fade the sprite.
	/// </summary>
	public float durationSprite                 = 0.0f;
	public float durationFadeSprite             = 0.0f;
	float timeStampSprite;
    float deltaSprite;
    /// <summary>
    /// Seconds to wait before destroying the object, raised to cover particles, the sound clip and
    /// the scorch mark.
    /// </summary>
    float MaxEnergyParticle;
    /// <summary>
    /// These flags record whether this instance raised the engine's sound counters, so that
    /// OnDestroy lowers only those.
    /// </summary>
    bool isPlayFireWeapon                       = false;
    bool isPlayExplosionWeapon                  = false;
    float VelosityMax;

    void Awake()
    {
        myTransform = transform;
    }

	void Start () 
	{		
        // Expects the game engine on the grandparent, and tower must already be assigned because
        // its values are read here.
        gEngine                      = transform.parent.parent.GetComponent<gameEngine>();
        scalePoints                  = gEngine.scalePoints;
        typeSourceUnit               = tower.UnitType;
        Velosity                     = tower.WeaponVelosity;
        VelosityMax                  = Velosity;
        isRemove                     = false;
        isDestroy                    = false;
        FireRadius                   = tower.FireRadiusWeapon;
        direction                    = 0.0f;
        Power                        = tower.PowerCurrent;
        PowerRadius                  = tower.PowerRadius;
		
		sprite                       = GetComponentInChildren<tk2dSprite>();
        sprite.spriteId              = sprite.GetSpriteIdByName(tower.weaponImageName);

        // Converts points to world units: centerFloat (200, 100) with scalePoints 100 gives (2,
        // 1).
        myTransform.position         = new Vector3( centerFloat.x / scalePoints , centerFloat.y / scalePoints , Z_LAYER_WEAPON);

        Vector2 toTarget             = TargetCoordinateFloat - centerFloat;
        direction                    = GetAngle(toTarget.x , toTarget.y);
        // With the +180, a target straight above gives GetAngle -pi, so the rotation is 0 degrees;
        // one straight to the right gives 270.
        myTransform.eulerAngles      = new Vector3( 0.0f , 0.0f , ( direction * Mathf.Rad2Deg ) + 180.0f );

        flameTrailOffset             = new Vector3(0.0f , 0.0f , 0.0f);
        smokeTrailOffset             = new Vector3(0.0f , 0.0f , 0.0f);
        particleEffect               = GetComponentsInChildren<ParticleEmitter>();
        sndFX                        = GetComponent<AudioSource>();
        int randomTemp;

        switch(typeSourceUnit){

            case TOWER_ROCKET_LAUNCHER :
            
                particleEffect[PARTICLE_SMOKE].emit  = true;
                particleEffect[PARTICLE_FLAME].emit  = true;
                isHoming                             = true;
                
                // A clip is assigned even when the sound limit blocks playback, so removeWeapon
                // still extends the lifetime by that clip's length.
                if(gEngine.dataManager.isSound){

                    // Integer Random.Range excludes the upper bound, so 0 to 4 picks one of five
                    // clips.
                    randomTemp = Random.Range(0,5);
                    switch(randomTemp){
                        case 0 : 
                            sndFX.clip = Rocket_launch_01;
                            // Plays only while fewer fire sounds than the engine's maximum are
                            // counted; isPlayFireWeapon lets OnDestroy release the slot.
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                        case 1 :
                            sndFX.clip = Rocket_launch_02;
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                        case 2 :
                            sndFX.clip = Rocket_launch_03;
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                        case 3 :
                            sndFX.clip = Rocket_launch_04;
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                        case 4 :
                            sndFX.clip = Rocket_launch_05;
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                    }   
                }

                break;
            
            case TOWER_HOWITZER :

                // The shell has no trails; Update and setDirectionPosition test these entries
                // against null, which Unity reports for destroyed objects.
                Destroy(particleEffect[PARTICLE_SMOKE].gameObject);
                Destroy(particleEffect[PARTICLE_FLAME].gameObject);
                isHoming                             = false;

                if(gEngine.dataManager.isSound){
                    // 0 to 3 picks one of four clips.
                    randomTemp = Random.Range(0,4);
                    switch(randomTemp){
                        case 0 : 
                            sndFX.clip = Howitzer1;
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                        case 1 :
                            sndFX.clip = Howitzer2;
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                        case 2 :
                            sndFX.clip = Howitzer3;
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                        case 3 :
                            sndFX.clip = Howitzer4;
                            if(gEngine.counterSoundFireWeapon < gEngine.maxCounterSoundFireWeapon){
                            gEngine.counterSoundFireWeapon++;
                            isPlayFireWeapon = true;
                            sndFX.Play();}
                            break;
                    }   
                }
                break;
            
            default : isHoming                           = false;
                break;
        }
	}

	/// <summary>
	/// Linear search over all objects tagged UnitEnemy, returning the first whose unitNumber
	/// matches, or null; every tagged object needs a UnitEnemy component.
	/// </summary>
	public UnitEnemy getUnitEnemyFromNumber(int uNumber)
	{
		GameObject [] unitArray = GameObject.FindGameObjectsWithTag("UnitEnemy");
		for(int i=0 ; i < unitArray.Length ; i++)
		{
			UnitEnemy uEnemy = unitArray[i].GetComponent<UnitEnemy>();
	
			if(uNumber == uEnemy.unitNumber)
			{
				return uEnemy;
			}
		}
		
		return null;
	}

	void updateWeaponCoordinate()
	{
		if(isRemove){ return; }
		
		// Once the target is gone, homing stops and the shot keeps flying to the last recorded
		// target point.
		if (!checkTarget())
		{
			isHoming = false;
		}
		else if(isHoming)
		{
			TargetCoordinateFloat = unitEnemyTarget.centerFloat;
		}
		
		// Turns speed into a per-frame step: VelosityMax 300, deltaTime 0.02 and game speed 1 give
		// 6 points.
		Velosity      = VelosityMax * Time.deltaTime * gEngine.gameSpeedFloat;
		
		Vector2 toTarget = TargetCoordinateFloat - centerFloat;
		// Direction comes from the engine's GetAngle; the local GetAngle is used only in Start.
		direction     = gEngine.GetAngle(toTarget.x , toTarget.y);

        setDirectionPosition(centerFloat , TargetCoordinateFloat);

		// MoveTowards never overshoots, so the shot lands exactly on the target point.
		centerFloat 	= Vector2.MoveTowards(centerFloat , TargetCoordinateFloat , Velosity);
	}
	
	float getR(Vector2 point1 , Vector2 point2)
	{
		float dX = point1.x - point2.x , dY = point1.y - point2.y;
		return Mathf.Sqrt( dX*dX + dY*dY );
	}
	
	bool checkR(Vector2 point1 , Vector2 point2 , float r)
	{
		// Strictly inside r; a distance equal to r returns false.
		if (getR( point1 , point2) < r)
		{
			return true;
		}
		return false;
	}
	
	void checkWeaponTarget()
	{
		if(isRemove){ return; }
		
		bool isRemoveWeapon = false;

		
		if (isHoming)
		{
			if (checkTarget())
			{
				float targetWidth = unitEnemyTarget.width;
				float targetHeight = unitEnemyTarget.height;
				
				// Hit radius is a third of the target's diagonal: width 30 and height 40 give a
				// diagonal of 50 and a radius of about 16.7.
				float radiusForCollision = Mathf.Sqrt((targetWidth * targetWidth)+(targetHeight * targetHeight))/3;
				float computedDistance   = Vector2.Distance(unitEnemyTarget.centerFloat, centerFloat);

				if(computedDistance <= radiusForCollision)
				{
					centerFloat          = TargetCoordinateFloat;
					isRemoveWeapon       = true;
				}
			}
			else
			{
				isHoming = false;
			}
		}
		
		// Arrival within this frame's step plus EPSILON; this also catches a homing shot whose
		// target vanished this frame.
		if (!isHoming && checkR(centerFloat , TargetCoordinateFloat , Velosity + EPSILON))
		{
			centerFloat	= TargetCoordinateFloat;
			isRemoveWeapon	= true;
		}
			
		
		if(isRemoveWeapon)
		{
			int directTargetNumber = -1;

			// Direct damage is dealt only while still homing on a live target; a shot that lost
			// its target deals only splash damage.
			if (isHoming && checkTarget())
			{
				directTargetNumber                   = unitEnemyTarget.unitNumber;
				unitEnemyTarget.typeSourceUnit     = typeSourceUnit;
				unitEnemyTarget.weaponPowerWarning -= Power;
				unitEnemyTarget.SendMessage ("SubHealthUnitEnemy" , Power);
			}

			// Splash needs a nonzero FireRadius and skips null slots, air units, the direct
			// target, removed units and units whose HealthCurrent minus weaponPowerWarning is
			// below EPSILON.
			if (FireRadius != 0)
			{			
				UnitEnemy [] enemyArray = gEngine.arrayUnitEnemy;
				
				for (int i = 0; i < enemyArray.Length; i++)
				{
					
					if (enemyArray[i] == null)    continue;
					
					UnitEnemy uTemp   = enemyArray[i];
					
					if(uTemp.isAir)  continue;
					
					if(directTargetNumber == uTemp.unitNumber)  continue;
					
					if(uTemp.isRemove) continue;
                    
					if(uTemp.HealthCurrent - uTemp.weaponPowerWarning < EPSILON ) continue;
					
					if (checkR(centerFloat , uTemp.centerFloat , FireRadius))
					{
						float r        = Vector2.Distance(centerFloat , uTemp.centerFloat );
						// Linear falloff: Power 100, PowerRadius 50 and r 20 give 100 * 30 / 50 =
						// 60.
						float splashPower = Power * (  PowerRadius - r ) / PowerRadius;
					
						uTemp.typeSourceUnit  = typeSourceUnit;
						uTemp.SendMessage ("SubHealthUnitEnemy" , splashPower);
					}		
				}
			}

			// The final transform is written here because Update stops syncing it once isRemove is
			// set.
			isRemove = true;	
			unitEnemyTarget = null;
            myTransform.eulerAngles = new Vector3( 0.0f , 0.0f , ( direction * Mathf.Rad2Deg ) + 180.0f );
            myTransform.position    = new Vector3( centerFloat.x / scalePoints , centerFloat.y / scalePoints ,Z_LAYER_WEAPON);
		}
	}

	void WeaponUpdate()
	{
		// Movement and hit checks freeze while paused or in options.
		if (!gEngine.isPause && !gEngine.isOptions)
		{	
			if(!isRemove)
			{
				updateWeaponCoordinate();
				checkWeaponTarget();
			}
			else
			{
				if (!isDestroy){

					removeWeapon();
				}
			}
		}
	}


	void Update () 
	{
        // Frames with zero delta or more than one second skip movement, so a long stall does not
        // make the shot jump.
        if(Time.deltaTime != 0.0f && Time.deltaTime <= 1.0f){

		WeaponUpdate();}

		if (!isRemove)
		{
            myTransform.eulerAngles = new Vector3( 0.0f , 0.0f , ( direction * Mathf.Rad2Deg ) + 180.0f );
 			myTransform.position    = new Vector3( centerFloat.x / scalePoints , centerFloat.y / scalePoints ,Z_LAYER_WEAPON);

            // Trails sit behind the shot, offset by the vectors from setDirectionPosition.
            if(particleEffect[PARTICLE_SMOKE] != null)
            particleEffect[PARTICLE_SMOKE].transform.position = new Vector3( myTransform.position.x - smokeTrailOffset.x , myTransform.position.y - smokeTrailOffset.y,myTransform.position.z );

            if(particleEffect[PARTICLE_FLAME] != null)
            particleEffect[PARTICLE_FLAME].transform.position = new Vector3( myTransform.position.x - flameTrailOffset.x , myTransform.position.y - flameTrailOffset.y,myTransform.position.z );
		}
		else
		{
			if (!isDestroy){

				// This branch does not check the pause flags, so removal also proceeds while
				// paused.
				removeWeapon();
            }
			else if(durationSprite != 0.0f)
			{
                deltaSprite = Time.time - timeStampSprite;
                
                if (deltaSprite >= durationSprite )
				{
					if(deltaSprite >= durationSprite + durationFadeSprite)
					{
						timeStampSprite = 0.0f;
					}
					alphaSprite     -= 0.01f;
					sprite.color    = new Color(1.0f , 1.0f , 1.0f , alphaSprite);
				}
			}	
		}
	}

	/// <summary>
	/// Turns the spent shell into a scorch mark on the map layer, with a random sprite black1 to
	/// black3, a random rotation and a scale drawn from [iScaleMin, iScaleMax) percent, so 180 to
	/// 230 gives 1.8 to 2.29. Display time scales with gEngine.FPS: FPS 30 gives 4 seconds plus 2
	/// of fade. MaxEnergyParticle is raised so that the object outlives the mark.
	/// </summary>
	public void setBlackDestroy(int iScaleMin , int iScaleMax){
        
        myTransform.position             = new Vector3(myTransform.position.x , myTransform.position.y , Z_LAYER_MAP);
        
        int imageRandom                  = Random.Range(1 , 4);
        sprite.spriteId                  = sprite.GetSpriteIdByName("black" + imageRandom.ToString());
        durationSprite                   = 8f * ( gEngine.FPS / 60f );
        durationFadeSprite               = 2;

        int iScale                       = Random.Range(iScaleMin , iScaleMax);
        float fScale                     = (float)iScale / 100f;
        sprite.transform.localScale      = new Vector3(fScale , fScale , 1);

        myTransform.eulerAngles          = new Vector3(0 , 0 , Random.Range(0 , 360));
        timeStampSprite                  = Time.time;

        if(MaxEnergyParticle < (durationSprite + durationFadeSprite)){

            MaxEnergyParticle            = (durationSprite + durationFadeSprite);
        }
    }

    /// <summary>
    /// Offsets lie along the unit vector toward the target, 30 points for flame and 50 for smoke,
    /// converted to world units; skipped once the smoke emitter is gone.
    /// </summary>
    void setDirectionPosition(Vector2 centerPosition , Vector2 targetPosition){

        if(particleEffect[PARTICLE_SMOKE] != null)
        {
            Vector2 toTarget             = targetPosition - centerPosition;
            toTarget.Normalize();
            
            flameTrailOffset             = toTarget * ( 30.0f / scalePoints );
            smokeTrailOffset             = toTarget * ( 50.0f / scalePoints );
        }
    }

    void removeWeapon(){

        if(!isDestroy){

            isDestroy                    = true;
            Explosion.EXPLOSION_DATA explosionData;

            // Both the unit type and the tower type carry the firing tower's type.
            explosionData.position       = centerFloat;
            explosionData.typeOfUnit     = typeSourceUnit;
            explosionData.typeOfTower    = typeSourceUnit;
        
            // DontRequireReceiver avoids an error when no setExplosionDestroy handler exists.
            gEngine.explosion.
            SendMessage("setExplosionDestroy" , explosionData , SendMessageOptions.DontRequireReceiver);
        
            // Lifetime is the longest remaining particle energy, or the clip length if that is
            // longer.
            MaxEnergyParticle            = setAutoDestructParticle();
            if(sndFX.clip != null && MaxEnergyParticle < sndFX.clip.length){

                MaxEnergyParticle        = sndFX.clip.length;
            }
        
            // A SoundExplosion component must exist among the children.
            SoundExplosion soundExplosion        = gameObject.GetComponentInChildren<SoundExplosion>();
            soundExplosion.isWeapon              = true;

            if(gEngine.dataManager.isSound){
                
                soundExplosion.SendMessage("playSoundExplosion" , typeSourceUnit);
                gEngine.counterSoundExplosionWeapon++;
                isPlayExplosionWeapon = true;
            }

            // Runs after MaxEnergyParticle is computed so that the scorch mark can extend it
            // before Destroy is scheduled.
            if(typeSourceUnit == TOWER_HOWITZER){

                setBlackDestroy(100 + 80 , 100 + 130);
            }

            if(typeSourceUnit == TOWER_ROCKET_LAUNCHER){
                Destroy(sprite.gameObject);
            }
            
            // The extra 0.1 seconds lets every effect finish before the object is removed.
            Destroy(gameObject,  MaxEnergyParticle + 0.1f);
        }
    }  

    void OnDestroy(){

        // Releases only the sound slots this projectile took, keeping the engine counters balanced
        // however the object ends.
        if(isPlayFireWeapon)gEngine.counterSoundFireWeapon--;
        if(isPlayExplosionWeapon)gEngine.counterSoundExplosionWeapon--;
    }  

    /// <summary>
    /// Zeroes every emitter's energies so that new particles vanish at once, and returns the
    /// largest maxEnergy from before, so existing particles can finish; with no emitters it returns
    /// 0.
    /// </summary>
    float setAutoDestructParticle(){

        float maxEnergy                = 0;
        ParticleEmitter [] particleArray = GetComponentsInChildren<ParticleEmitter>();
        
        if(particleArray != null){
            
            for(int i = 0 ; i < particleArray.Length ; i++){
                
                if(maxEnergy < particleArray[i].maxEnergy){
                    
                    maxEnergy = particleArray[i].maxEnergy;
                }
                
                particleArray[i].minEnergy = 0;
                particleArray[i].maxEnergy = 0;
            }
        }
        return maxEnergy;
    }

    /// <summary>
    /// A target flagged isRemove is dropped, so later checks return false at once.
    /// </summary>
    bool checkTarget(){
        
        if (unitEnemyTarget == null)
        {
            return false;
        }
        else if( unitEnemyTarget.isRemove == true )
        {
            unitEnemyTarget = null;
            return false;
        }
        return true;
    }


    public float absf(float a){

        if(a < 0.0f){ return -a; }

        return a;
    }

    /// <summary>
    /// Returns a rotation in radians within [-pi, pi), where 0 means pointing up. For (1, 0), the
    /// negated vector (-1, 0) gives atan 0, plus pi for negative x, minus pi/2, which is pi/2.
    /// Near-vertical vectors take the plus or minus pi/2 branch, and (0, 0) gives -pi.
    /// </summary>
    public float GetAngle(float ax , float ay)
        {
            ax                         = -ax;
            ay                         = -ay;

            float beta;

            // Avoids dividing by an x that is near zero.
            if(absf(ax) > EPSILON){
                
                beta                   = ay / ax;
                beta                   = Mathf.Atan(beta);
                
                if(ax < 0.0f){ 
                    beta += M_PI; 
                }
            }
            else{
                
                if(ay > 0.0f){
                    beta               = M_PI_2;
                }
                else{
                    beta               = -M_PI_2;
                }
            }

            beta                       = beta - M_PI_2;

            return beta;
        }
}
