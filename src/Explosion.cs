/*
 * Turns enemy deaths and shell impacts into visual effects: sprite splashes and blood for some
 * unit types, and sized Detonator explosions for the others. The game engine calls
 * setExplosionDestroy with an EXPLOSION_DATA. The unit type picks a base size, the current frame
 * rate scales it down, and createParticleExplosion sends it to the matching prefab spawner. Start
 * must run first, because every spawn reads the cached gameEngine and its scalePoints. Every
 * spawned object becomes a child of this object's transform.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
	private const int TOWER_TYPE_BASE        = 100;
	private const int TOWER_MACHINE_GUN      = 101;
	private const int TOWER_ROCKET_LAUNCHER  = 102;
	private const int TOWER_NITROGEN         = 103;
	private const int TOWER_LIGHTNING        = 104;
	private const int TOWER_FLAMETHROWER     = 105;
	private const int TOWER_HOWITZER         = 106;

	private const int UNIT_TYPE_1        = 1;
	private const int UNIT_TYPE_2        = 2;
	private const int UNIT_TYPE_3        = 3;
	private const int UNIT_TYPE_4        = 4;
	private const int UNIT_TYPE_5        = 5;
	private const int UNIT_TYPE_6        = 6;
	private const int UNIT_TYPE_7        = 7;
	private const int UNIT_TYPE_8        = 8;
	private const int UNIT_TYPE_9        = 9;
	private const int UNIT_TYPE_10       = 10;
	private const int UNIT_TYPE_AIR_1    = 11;
	private const int UNIT_TYPE_AIR_2    = 12;
	private const int UNIT_TYPE_AIR_3    = 13;
	private const int UNIT_TYPE_AIR_4    = 14;
	private const int UNIT_TYPE_AIR_5    = 15;
	private const int UNIT_TYPE_BOSS_1   = 16;
	private const int UNIT_TYPE_BOSS_2   = 17;
	private const int UNIT_TYPE_BOSS_3   = 18;
	private const int UNIT_TYPE_19       = 19;
	private const int UNIT_TYPE_20       = 20;
	private const int UNIT_TYPE_21       = 21;
	private const int UNIT_TYPE_22       = 22;
	private const int UNIT_TYPE_23       = 23;
	private const int UNIT_TYPE_24       = 24;
	
	private const int TYPE_EXPLOSION_MISSILE 			= 1;
	private const int TYPE_EXPLOSION_UNIT_ENEMY_AIR 	= 2;
	private const int TYPE_EXPLOSION_UNIT_ENEMY 		= 3;
	private const int TYPE_EXPLOSION_TOWER 				= 4;
	private const int TYPE_EXPLOSION_WEAPON_GUN 		= 5;
	private const int TYPE_EXPLOSION_WEAPON_UNIT_TYPE_1 = 6;
	private const int TYPE_EXPLOSION_HOWITZER 			= 7;
	private const int TYPE_EXPLOSION_SMOKE 				= 8;
		
  	private const float Z_LAYER_MAP                     =  0.0f;
  	/// <summary>
  	/// Blood sits just behind units, at -0.5 between the map at 0 and units at -1. Explosions use
  	/// -8, the most negative layer listed.
  	/// </summary>
  	private const float Z_LAYER_BLOOD                   = -0.5f;
  	private const float Z_LAYER_UNIT                    = -1.0f;
  	private const float Z_LAYER_SPARKS                  = -2.0f;
  	private const float Z_LAYER_TOWER_MOUNT             = -2.0f;
  	private const float Z_LAYER_TOWER_FLAMETHROWER      = -3.0f;
  	private const float Z_LAYER_TOWER                   = -4.0f;
  	private const float Z_LAYER_MAP_TREES               = -5.0f;
  	private const float Z_LAYER_UNIT_AIR_SHADOW         = -6.0f;
  	private const float Z_LAYER_UNIT_AIR                = -7.0f;
  	private const float Z_LAYER_WEAPON                  = -7.0f; 
  	private const float Z_LAYER_EXPLOSION               = -8.0f;
	
	//Var explosion effect add
	public GameObject SpriteEffectPrefab;
	
	//EXPLISION BLOOD UNITS
	public GameObject[] bloodPrefab;
	
	//EXPLOSION HOWITZER
	public GameObject Explosion_HOWITZER_Prefab;

	//EXPLOSION MISSLE
	public GameObject Explosion_MISSLE_Prefab;
	
	//EXPLOSION UNITS
	public GameObject Explosion_UNITS_Prefab;

	//EXPLOSION SMOKE
	public GameObject Explosion_SMOKE_Prefab;
	
	private float scalePoints;
	private gameEngine gEngine;
	
	/// <summary>
	/// Input to setExplosionDestroy. typeOfUnit holds a UNIT_TYPE code, or a TOWER code equal to
	/// typeOfTower for a rocket or howitzer impact. position is in game points, not world units.
	/// </summary>
	public struct EXPLOSION_DATA
	{
		public Vector2 position;
		public int typeOfUnit;
		public int typeOfTower;
	};
	
    void Start() 
	{
		// Expects gameEngine on the same GameObject. scalePoints divides every position in this
		// class to turn game points into world units.
		gEngine = GetComponent<gameEngine>();
		scalePoints = gEngine.scalePoints;
	}
	
	
	public void setExplosionDestroy(EXPLOSION_DATA explosionData)
	{
		Vector2 position 	= explosionData.position;
		
		int typeOfUnit = explosionData.typeOfUnit;
		int typeOfTower = explosionData.typeOfTower;
		
		// When the frame rate drops below 9, unit death effects are skipped entirely. Impacts,
		// where both fields are equal, still get their effects.
		if(typeOfTower != typeOfUnit && gEngine.FPS < 9f)
			return;
		
		//INVISIBLE_EXPLOSION
		float szExplosion = 0f;
		
		//Size of explosion by unit
		switch (typeOfUnit) 
		{ 
			// The two smallest unit types get a sprite animation instead of a particle explosion.
			// szExplosion stays 0, so ExplodeUnits is never called for them.
			case UNIT_TYPE_1:
			case UNIT_TYPE_2:
				
				//srite effect
				GameObject spriteEffect = (GameObject)Instantiate(SpriteEffectPrefab, new Vector3(position.x / scalePoints, position.y / scalePoints, Z_LAYER_EXPLOSION), Quaternion.identity);
				spriteEffect.transform.parent = transform;
				SpriteEffect spriteEffectObj = spriteEffect.GetComponent<SpriteEffect>();
				spriteEffectObj.isAnimate = true;
				
				switch (typeOfTower) 
				{
					// Lightning and flamethrower kills show a black splash and leave no blood
					// decal.
					case TOWER_LIGHTNING:
					case TOWER_FLAMETHROWER:
						spriteEffectObj.animateName = "BLACK_EXPLOSION";
					break;
				
				
					default:
						spriteEffectObj.animateName = "BLOOD_EXPLOSION";
				
						// Random.Range with int bounds excludes the upper bound, so any prefab in
						// the array can be picked. The array must not be empty.
						GameObject newBlood =  (GameObject)Instantiate(bloodPrefab[Random.Range(0, bloodPrefab.Length)], new Vector3(position.x / scalePoints, position.y / scalePoints, Z_LAYER_BLOOD), Quaternion.identity);
						newBlood.transform.parent = transform;
					break;
				}
			break;
			
			// Each pair of unit codes shares a base size and adds one to the engine's
			// countExplosionForSnake counter. Any code without a case, including a tower code on
			// an impact, leaves the size at 0 and the counter unchanged.
			case UNIT_TYPE_3:
			case UNIT_TYPE_19:
			//EXPLOSION UNIT
				szExplosion = 0.8f;
				gEngine.countExplosionForSnake++;
			break;
			
			case UNIT_TYPE_4:
			case UNIT_TYPE_20:
				szExplosion = 0.90f;
				gEngine.countExplosionForSnake++;
			break;
			
			case UNIT_TYPE_5:
			case UNIT_TYPE_21:
				szExplosion = 1f;
				gEngine.countExplosionForSnake++;
			break;
			
			
			case UNIT_TYPE_6:
			case UNIT_TYPE_22:
				szExplosion = 1f;
				gEngine.countExplosionForSnake++;
			break;
			
			case UNIT_TYPE_7:
			case UNIT_TYPE_23:
				szExplosion = 1.05f;
				gEngine.countExplosionForSnake++;
			break;
			
			case UNIT_TYPE_8:
			case UNIT_TYPE_24:
				szExplosion = 1.10f;
				gEngine.countExplosionForSnake++;
			break;
			
			case UNIT_TYPE_9:
				szExplosion = 1.15f;
				gEngine.countExplosionForSnake++;
			break;
			
			case UNIT_TYPE_10:
				szExplosion = 1.20f;
				gEngine.countExplosionForSnake++;
			break;
			
			case UNIT_TYPE_BOSS_1:
				szExplosion = 1.25f;
				gEngine.countExplosionForSnake++;
			break;
			
			case UNIT_TYPE_BOSS_2:
				szExplosion = 1.25f;
				gEngine.countExplosionForSnake++;
			break;		
			
			case UNIT_TYPE_BOSS_3:
				szExplosion = 1.25f;
				gEngine.countExplosionForSnake++;
			break;	
			
			case UNIT_TYPE_AIR_1:
				szExplosion = 0.9f;
				gEngine.countExplosionForSnake++;
			break;	

			case UNIT_TYPE_AIR_2:
				szExplosion = 1.0f;
				gEngine.countExplosionForSnake++;
			break;	
			
			case UNIT_TYPE_AIR_3:
				szExplosion = 1.0f;
				gEngine.countExplosionForSnake++;
			break;	
			
			case UNIT_TYPE_AIR_4:
				szExplosion = 1.1f;
				gEngine.countExplosionForSnake++;
			break;	
			
			case UNIT_TYPE_AIR_5:
				szExplosion = 1.2f;
				gEngine.countExplosionForSnake++;
			break;	
		}
		
		
		
		// Clamps FPS to the range 20 to 60 and scales the size by FPS/60, so slow frames get
		// smaller explosions. Example: type 10 at 1.20 with 30 FPS gives 1.20*30/60 = 0.6. At 10
		// FPS the clamp to 20 gives 0.4, and at 90 FPS the clamp to 60 keeps 1.2.
		float FPS = gEngine.FPS;
		if(FPS > 60f) FPS = 60f;
		if(FPS < 20f) FPS = 20f;
		szExplosion = szExplosion * FPS/60;
		
		
		if(szExplosion != 0)
			createParticleExplosion(position, 0.5f, TYPE_EXPLOSION_UNIT_ENEMY, szExplosion);
		
		//EXPLOSION HOWITZER
		if(typeOfTower == typeOfUnit)
		{
			// Impact explosions get a random size from 0.9 to 1.1. This size is not frame-rate
			// scaled.
			switch (typeOfTower) 
			{
				case TOWER_ROCKET_LAUNCHER:
					szExplosion = UnityEngine.Random.Range(0.9f, 1.1f);
					createParticleExplosion(position, 0.4f, TYPE_EXPLOSION_MISSILE, szExplosion);
				break;
				
				
				case TOWER_HOWITZER:
					
					
					szExplosion = UnityEngine.Random.Range(0.9f, 1.1f);
					createParticleExplosion(position, 0.4f, TYPE_EXPLOSION_HOWITZER, szExplosion);
				break;
			}
		}
	}
	
	public void createParticleExplosion(Vector2 position, float cTime, int iType, float szExplosion)
	{
		// Codes without a case here, such as TOWER or WEAPON_GUN, spawn nothing.
		switch (iType) 
		{
			case TYPE_EXPLOSION_MISSILE:
				ExplodeMISSILE(position, szExplosion);
			break;
			
			case TYPE_EXPLOSION_HOWITZER:
				ExplodeHOWITZER(position, szExplosion);
			break;
			
			case TYPE_EXPLOSION_UNIT_ENEMY:
				ExplodeUnits(position, szExplosion);
			break;
			
			case TYPE_EXPLOSION_SMOKE:
					// Smoke is spawned as-is, with no Detonator setup and no size scaling.
					GameObject explosionObject = (GameObject)Instantiate(Explosion_SMOKE_Prefab, new Vector3(position.x / scalePoints, position.y / scalePoints, Z_LAYER_EXPLOSION), Quaternion.identity);
					explosionObject.transform.parent = transform;
			break;
		}
	}
	
	
	
	private void ExplodeMISSILE(Vector2 position, float szExplosion)
	{
			// Instantiate returns a new copy, so the size change below affects only this instance
			// and not the prefab.
			GameObject explosionObject = (GameObject)Instantiate(Explosion_MISSLE_Prefab, new Vector3(position.x / scalePoints, position.y / scalePoints, Z_LAYER_EXPLOSION), Quaternion.identity);
			if(explosionObject != null)
			{
				explosionObject.transform.parent = transform;
				Detonator detonator = explosionObject.GetComponent<Detonator>();
				if(explosionObject != null && detonator != null)
				{
						// A duration of 2 is used only when gameSpeedFloat is exactly 1. Any other
						// speed halves it to 1.
						if(gEngine.gameSpeedFloat == 1f)
							detonator.duration = 2.0f;
						else
							detonator.duration = 1.0f;
						
						// Multiplies the size set on the prefab, so szExplosion is a relative
						// factor. For example, a prefab size of 10 with a factor of 0.6 gives 6.
						detonator.size *= szExplosion;
						detonator.Explode();
				}
			}
			
	}
	
	private void ExplodeHOWITZER(Vector2 position, float szExplosion)
	{
			// Same setup as ExplodeMISSILE, using the howitzer prefab.
			GameObject explosionObject = (GameObject)Instantiate(Explosion_HOWITZER_Prefab, new Vector3(position.x / scalePoints, position.y / scalePoints, Z_LAYER_EXPLOSION), Quaternion.identity);
			if(explosionObject != null)
			{
				explosionObject.transform.parent = transform;
				Detonator detonator = explosionObject.GetComponent<Detonator>();
				if(explosionObject != null && detonator != null)
				{
						if(gEngine.gameSpeedFloat == 1f)
							detonator.duration = 2.0f;
						else
							detonator.duration = 1.0f;
						
						detonator.size *= szExplosion;
						detonator.Explode();
				}
			}
	}
	
	private void ExplodeUnits(Vector2 position, float szExplosion)
	{
		//INVISIBLE_EXPLOSION
		GameObject explosionObject = (GameObject)Instantiate(Explosion_UNITS_Prefab, new Vector3(position.x / scalePoints, position.y / scalePoints, Z_LAYER_EXPLOSION), Quaternion.identity);
		if(explosionObject != null)
		{
			explosionObject.transform.parent = transform;
			Detonator detonator = explosionObject.GetComponent<Detonator>();
			if(explosionObject != null && detonator != null)
			{
					if(gEngine.gameSpeedFloat == 1f)
						detonator.duration = 2.0f;
					else
						detonator.duration = 1.0f;
						
					detonator.size *= szExplosion;
					detonator.Explode();
			}
		}
		
	}
	

	void Update () {}
}
