/*
 * Builds pools of reusable effect and projectile objects when the scene wakes, and gives static
 * helpers that take an instance from a pool, place it and set it up. Awake stores the component in
 * the static Instance and then creates every pool, so the helpers only work while this component
 * is alive. Pools for breakables, gear and perks are built only when the current environment,
 * usable gear or equipped perk needs them, and the other pool fields stay null. Pooled objects go
 * back to their pool through a Spine completion handler or through a handle given to their own
 * component, and CleanUpPools clears whatever pools exist.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Scene-wide holder of every effect pool; each pool field pairs with the serialized prefab of the
/// same stem.
/// </summary>
public class BEffectsPool : MonoBehaviour {

	public static BEffectsPool Instance;

	[SerializeField]
	private GameObject dashPathPrefab;
	[SerializeField]
	private GameObject dashTrailPrefab;
	[SerializeField]
	private GameObject landDustPrefab;
	[SerializeField]
	private GameObject stopDustPrefab;
	[SerializeField]
	private GameObject hit1Prefab;
	[SerializeField]
	private GameObject hit2Prefab;
	[SerializeField]
	private GameObject poofPrefab;
	[SerializeField]
	private GameObject wallBreakPrefab;
	[SerializeField]
	private GameObject crateBreakPrefab;
	[SerializeField]
	private GameObject cardboardBoxBreakPrefab;
	[SerializeField]
	private GameObject lobsterBreakPrefab;
	[SerializeField]
	private GameObject vaseBreakPrefab;
	[SerializeField]
	private GameObject trashCanBreakPrefab;
	[SerializeField]
	private GameObject iceBreakPrefab;
	[SerializeField]
	private GameObject iceBlockPrefab;
	[SerializeField]
	private GameObject iceDashPathPrefab;
	[SerializeField]
	private GameObject iceDashPfxPrefab;
	[SerializeField]
	private GameObject paintballPrefab;
	[SerializeField]
	private GameObject slimeProjectilePrefab;
	[SerializeField]
	private GameObject turretProjectilePrefab;
	[SerializeField]
	private GameObject coinDropPrefab;
	[SerializeField]
	private GameObject crateShardPrefab;
	[SerializeField]
	private GameObject cardboardShardPrefab;
	[SerializeField]
	private GameObject vaseShardPrefab;
	[SerializeField]
	private GameObject lobsterShardPrefab;
	[SerializeField]
	private GameObject trashShardPrefab;
	[SerializeField]
	private GameObject iceShardPrefab;
	[SerializeField]
	private GameObject wallShardPrefab;
	[SerializeField]
	private GameObject lineOfFirePrefab;
	[SerializeField]
	private GameObject bombExplodePrefab;

	public ObjectPool dashPathPool;
	public ObjectPool dashTrailPool;
	public ObjectPool landDustPool;
	public ObjectPool stopDustPool;
	public ObjectPool hit1Pool;
	public ObjectPool hit2Pool;
	public ObjectPool poofPool;
	public ObjectPool wallBreakPool;
	public ObjectPool crateBreakPool;
	public ObjectPool cardboardBoxBreakPool;
	public ObjectPool lobsterBreakPool;
	public ObjectPool vaseBreakPool;
	public ObjectPool trashCanBreakPool;
	public ObjectPool iceBreakPool;
	public ObjectPool iceBlockPool;
	public ObjectPool iceDashPathPool;
	public ObjectPool iceDashPfxPool;
	public ObjectPool paintballPool;
	public ObjectPool slimeProjectilePool;
	public ObjectPool turretProjectilePool;
	/// <summary>
	/// Private, unlike the other pools, so coins are only spawned through DropCoinsAtLocation.
	/// </summary>
	ObjectPool coinDropPool;
	public ObjectPool crateShardPool;
	public ObjectPool cardboardShardPool;
	public ObjectPool vaseShardPool;
	public ObjectPool lobsterShardPool;
	public ObjectPool trashShardPool;
	public ObjectPool iceShardPool;
	public ObjectPool wallShardPool;
	public ObjectPool lineOfFirePool;
	public ObjectPool bombExplodePool;

	#region Constructors

	// Use this for initialization
	void Awake() {
		// Set before any pool is built so the static Create helpers can reach the pools through
		// Instance.
		Instance = this;

		// Movement
		dashPathPool = new ObjectPool(dashPathPrefab, ObjectPool.ScaleAndRotationReset);
		// Each pool is built with its prefab and a reset callback, and then filled with a count
		// that differs per effect: 3 for movement effects, 5 for hits and 10 for wall breaks.
		dashPathPool.Fill(3);

		dashTrailPool = new ObjectPool(dashTrailPrefab, ObjectPool.ScaleAndRotationReset);
		dashTrailPool.Fill(3);

		landDustPool = new ObjectPool(landDustPrefab, ObjectPool.ScaleAndRotationReset);
		landDustPool.Fill(3);

		stopDustPool = new ObjectPool(stopDustPrefab, ObjectPool.ScaleAndRotationReset);
		stopDustPool.Fill(3);

		// Hits
		hit1Pool = new ObjectPool(hit1Prefab, ObjectPool.ScaleAndRotationReset);
		hit1Pool.Fill(5);

		hit2Pool = new ObjectPool(hit2Prefab, ObjectPool.ScaleAndRotationReset);
		hit2Pool.Fill(5);

		poofPool = new ObjectPool(poofPrefab, ObjectPool.ScaleAndRotationReset);
		poofPool.Fill(5);

		wallBreakPool = new ObjectPool(wallBreakPrefab, ObjectPool.ScaleAndRotationReset);
		wallBreakPool.Fill(10);

		// Environmental Breakables
		if (EnvironmentManager.IsForest) {
			// Only one environment's breakable pools are created, and pools for the other
			// environments stay null.
			crateBreakPool = new ObjectPool(crateBreakPrefab, ObjectPool.ScaleAndRotationReset);
			crateBreakPool.Fill(10);

			cardboardBoxBreakPool = new ObjectPool(cardboardBoxBreakPrefab, ObjectPool.ScaleAndRotationReset);
			cardboardBoxBreakPool.Fill(10);
		}

		if (EnvironmentManager.IsBeach) {
			lobsterBreakPool = new ObjectPool(lobsterBreakPrefab, ObjectPool.ScaleAndRotationReset);
			lobsterBreakPool.Fill(10);

			vaseBreakPool = new ObjectPool(vaseBreakPrefab, ObjectPool.ScaleAndRotationReset);
			vaseBreakPool.Fill(10);
		}

		if (EnvironmentManager.IsJunkyard) {
			trashCanBreakPool = new ObjectPool(trashCanBreakPrefab, ObjectPool.ScaleAndRotationReset);
			trashCanBreakPool.Fill(10);
		}

		CreateIcePool();
		CreatePaintballPool();

		// Projectile
		slimeProjectilePool = new ObjectPool(slimeProjectilePrefab, (self, mimic) => {
			self.transform.localScale = mimic.transform.localScale;
			self.gameObject.layer = LayerMask.NameToLayer("OnlyHitPlayer");
		});
		slimeProjectilePool.Fill(4);

		// Turret Projectile
		turretProjectilePool = new ObjectPool(turretProjectilePrefab, (self, mimic) => {
			self.transform.localScale = mimic.transform.localScale;
			self.gameObject.layer = LayerMask.NameToLayer("EnemyProjectile");
		});
		turretProjectilePool.Fill(4);

		// Dropped Coin effects
		CreateCoinDropPool();

		// Thrown shard Effects
		CreateCollateralPool();
		CreateLineOfFirePool();
		CreateBombPunchPool();
	}

	/// <summary>
	/// Builds the paintball pool only if the paintball gun can be used; otherwise paintballPool
	/// stays null and CreatePaintballEffect must not be called.
	/// </summary>
	public void CreatePaintballPool() {
		if (PlayerManager.CanUseGear(Gear.PaintballGun)) {
			paintballPool = new ObjectPool(paintballPrefab, (self, mimic) => {
				// Each reset gives a fixed 1.2 scale and a random hue, with saturation and
				// brightness between 0.8 and 1, so paintballs stay vivid.
				self.transform.localScale = 1.2f * Vector3.one;

				tk2dSprite ts = self.GetComponent<tk2dSprite>();
				ts.color = Color.HSVToRGB(Random.value, Random.Range(0.8f, 1f), Random.Range(0.8f, 1f));
			});
			paintballPool.Fill(20);
		}
	}

	public void CreateIcePool() {
		if (PlayerManager.CanUseGear(Gear.IceWand)) {
			iceBreakPool = new ObjectPool(iceBreakPrefab, ObjectPool.ScaleAndRotationReset);
			iceBreakPool.Fill(10);

			// The ice block pool has no reset callback, unlike the other ice pools.
			iceBlockPool = new ObjectPool(iceBlockPrefab, null);
			iceBlockPool.Fill(5);

			iceDashPathPool = new ObjectPool(iceDashPathPrefab, ObjectPool.ScaleAndRotationReset);
			iceDashPathPool.Fill(5);

			iceDashPfxPool = new ObjectPool(iceDashPfxPrefab, ObjectPool.ScaleAndRotationReset);
			iceDashPfxPool.Fill(5);
		}
	}

	public void CreateLineOfFirePool() {
		if (PlayerManager.IsPerkEquipped(Perk.LineOfFire)) {
			lineOfFirePool = new ObjectPool(lineOfFirePrefab, ObjectPool.ScaleAndRotationReset);
			lineOfFirePool.Fill(3);
		}
	}

	public void CreateBombPunchPool() {
		if (PlayerManager.IsPerkEquipped(Perk.BombPunch)) {
			bombExplodePool = new ObjectPool(bombExplodePrefab, ObjectPool.ScaleAndRotationReset);
			bombExplodePool.Fill(3);
		}
	}

	public void CreateCoinDropPool() {
		// One coin pool serves all three perks.
		Perk[] perksToCheck = new Perk[] { Perk.Pickpocket, Perk.GoldDigger, Perk.Hack };
		foreach (var p in perksToCheck) {
			if (PlayerManager.IsPerkEquipped(p)) {
				coinDropPool = new ObjectPool(coinDropPrefab, ObjectPool.NoOpReset);
				coinDropPool.Fill(50);
				// The loop stops at the first equipped perk, so the pool is built and filled once
				// even if several of these perks are equipped.
				break;
			}
		}
	}

	public void CreateCollateralPool() {
		if (PlayerManager.IsPerkEquipped(Perk.Collateral)) {
			// The wall shard pool is needed with the Collateral perk in any environment, while
			// breakable shards depend on the environment.
			wallShardPool = new ObjectPool(wallShardPrefab, ObjectPool.ScaleAndRotationReset);
			wallShardPool.Fill(12);

			switch (EnvironmentManager.CurrentEnvironmentType) {
				case EnvironmentManager.EnvironmentType.Forest:
					crateShardPool = new ObjectPool(crateShardPrefab, ObjectPool.ScaleAndRotationReset);
					cardboardShardPool = new ObjectPool(cardboardShardPrefab, ObjectPool.ScaleAndRotationReset);

					crateShardPool.Fill(12);
					cardboardShardPool.Fill(12);
					break;
				case EnvironmentManager.EnvironmentType.Beach:
					lobsterShardPool = new ObjectPool(lobsterShardPrefab, ObjectPool.ScaleAndRotationReset);
					vaseShardPool = new ObjectPool(vaseShardPrefab, ObjectPool.ScaleAndRotationReset);

					lobsterShardPool.Fill(12);
					vaseShardPool.Fill(12);
					break;
				case EnvironmentManager.EnvironmentType.Junkyard:
					trashShardPool = new ObjectPool(trashShardPrefab, ObjectPool.ScaleAndRotationReset);
					trashShardPool.Fill(12);
					break;
			}

			// Ice shards also need the ice wand, so CreateIceShardEffect works only when both the
			// perk and the gear apply.
			if (PlayerManager.CanUseGear(Gear.IceWand)) {
				iceShardPool = new ObjectPool(iceShardPrefab, ObjectPool.ScaleAndRotationReset);
				iceShardPool.Fill(12);
			}
		}
	}
	#endregion Constructors

	/// <summary>
	/// Skips null pools, since any pool built under a condition may never have been assigned.
	/// </summary>
	void safeClear(ObjectPool _pool) {
		if (_pool != null) {
			_pool.Clear();
		}
	}

	public void CleanUpPools() {
		safeClear(bombExplodePool);
		safeClear(cardboardBoxBreakPool);
		safeClear(cardboardShardPool);
		safeClear(coinDropPool);
		safeClear(crateBreakPool);
		safeClear(crateShardPool);
		safeClear(dashPathPool);
		safeClear(dashTrailPool);
		safeClear(hit1Pool);
		safeClear(hit2Pool);
		safeClear(iceBlockPool);
		safeClear(iceBreakPool);
		safeClear(iceDashPathPool);
		safeClear(iceDashPfxPool);
		safeClear(iceShardPool);
		safeClear(landDustPool);
		safeClear(lineOfFirePool);
		safeClear(lobsterBreakPool);
		safeClear(lobsterShardPool);
		safeClear(paintballPool);
		safeClear(poofPool);
		safeClear(slimeProjectilePool);
		safeClear(stopDustPool);
		safeClear(trashCanBreakPool);
		safeClear(trashShardPool);
		safeClear(turretProjectilePool);
		safeClear(vaseBreakPool);
		safeClear(vaseShardPool);
		safeClear(wallBreakPool);
		safeClear(wallShardPool);
	}

	void OnDestroy() {
		Instance = null;
	}

	/// <summary>
	/// Takes an instance, places it, and restarts track 0 with the Spine skeleton's configured
	/// animation name. Flipping negates the current x scale, so a scale of 1 becomes -1. Looping
	/// effects are not released here, so whoever calls with _loop true must return them to the
	/// pool.
	/// </summary>
	static public GameObject CreateSpineEffect(ObjectPool _effectPool, Vector3 _position, bool _flipX = false, bool _loop = false, float _timeScale = 1f) {
		GameObject effect = _effectPool.Acquire();
		effect.transform.position = _position;
		if (_flipX) {
			effect.transform.localScale = new Vector3(effect.transform.localScale.x * -1, effect.transform.localScale.y);
		}

		TrackEntry entry = effect.GetComponentInChildren<SkeletonAnimation>().AnimationState.SetAnimation(0, effect.GetComponentInChildren<SkeletonAnimation>().AnimationName, _loop);
		effect.GetComponentInChildren<SkeletonAnimation>().timeScale = _timeScale;
		if (!_loop) {
			// The handler belongs to this play's entry, so a reused instance releases once per play.
			entry.Complete += (TrackEntry _entry) => {
				_effectPool.Release(effect);
			};
		}
		return effect;
	}

	static public GameObject CreateIceDashEffect(Vector3 _position, bool _flipX, Transform _parent) {
		// The dash path animation plays once and releases itself, while the particle burst is
		// placed one unit higher and parented to _parent so it follows the mover.
		var result = CreateSpineEffect(Instance.iceDashPathPool, _position, _flipX, false);
		var pfx = CreateParticleEffect(Instance.iceDashPfxPool, _position + Vector3.up);
		pfx.transform.SetParent(_parent);
		return result;
	}

	static public GameObject CreateDashTrailSpineEffect(Vector3 _position, bool _flipX, Transform _parent) {
		// Loops until released elsewhere. SetParent keeps the world position, so the trail stays
		// where it was spawned at the moment of parenting.
		GameObject effect = CreateSpineEffect(Instance.dashTrailPool, _position, _flipX, true);
		effect.transform.SetParent(_parent, true);
		return effect;
	}

	static public GameObject CreateRandomHitSpineEffect(Vector3 _position, Color _color = default(Color)) {
		ObjectPool hitPool;
		// Picks one of the two hit pools with even odds, and the animation then plays at double
		// speed.
		if (Utilities.FiftyFifty) {
			hitPool = Instance.hit1Pool;
		} else {
			hitPool = Instance.hit2Pool;
		}

		GameObject effect = CreateSpineEffect(hitPool, _position, false, false, 2f);

		// A zero-length DOTween rotation sets a random whole-degree z angle from 0 to 359 at once.
		effect.transform.DOLocalRotate(Vector3.forward * Random.Range(0, 360), 0);

		// A default Color, which is all zeros, means no tint was given, so the effect is set to
		// white. This also stops a reused instance from keeping a tint from an earlier use.
		if (_color != default(Color)) {
			effect.GetComponent<SkeletonAnimation>().skeleton.SetColor(_color);
		} else {
			effect.GetComponent<SkeletonAnimation>().skeleton.SetColor(Color.white);
		}

		return effect;
	}

	static public GameObject CreateParticleEffect(ObjectPool _effectPool, Vector3 _position) {
		GameObject effect = _effectPool.Acquire();
		effect.transform.position = _position;

		// The pool is handed to the particle component so that it can return the object to this
		// pool.
		effect.GetComponent<CFX_AutoDestructShuriken>().PoolHandle = _effectPool;
		return effect;
	}

	static public GameObject CreatePaintballEffect(Vector3 _position, float _xDir) {
		Vector2 velDirection = Vector2.right * _xDir;
		// Random.Range with ints gives -5 to 4 degrees, and multiplying by _xDir mirrors the
		// spread. For example, _xDir -1 and a roll of 3 rotates the left vector by -3 degrees.
		velDirection = Quaternion.Euler(0, 0, _xDir * Random.Range(-5, 5)) * velDirection;

		GameObject paintball = Instance.paintballPool.Acquire();
		// Spawns half a unit ahead in the firing direction and one unit up, and then moves at a
		// fixed speed of 40 whatever the size of _xDir.
		paintball.transform.position = _position + new Vector3(_xDir / 2, 1);
		BPaintball behaviour = paintball.GetComponent<BPaintball>();
		behaviour.handle = Instance.paintballPool;
		behaviour.rb.velocity = velDirection.normalized * 40f;
		return paintball;
	}

	/// <summary>
	/// Launches on an arc meant to peak 1.5 blocks above the target, using a fixed half-flight time
	/// of 0.875 s.
	/// </summary>
	static public GameObject CreateSlimeProjectile(Vector3 _position, Vector3 _target) {

		GameObject projectile = Instance.slimeProjectilePool.Acquire();
		projectile.transform.position = _position + Vector3.up * 0.7f;

		Vector3 launchLoc = projectile.transform.position;
		float heightOfApex = _target.y + 1.5f * BLevelGenerator.WorldSpacePerBlock;
		float intendedDirection = Mathf.Sign(_target.x - _position.x);
		float xDistance = Mathf.Abs(_target.x - _position.x);
		// A horizontal distance below 3 is raised to 3 while keeping its sign, so a target 1 unit
		// to the left gives -3.
		float xDistanceClamped = intendedDirection * Mathf.Max(xDistance, 3f);

		// The gravity value comes from the project's Physics2D settings and is negative when it
		// points down.
		float gravity = Physics2D.gravity.y;
		// remember the vertical velocity is based upon the time it takes to Appex
		// since we need to go DOWN the same amount as we go up, multiply time to appex by 2, and then remember that VERTICAL SPEED IS BASED UPON TIME TO APEX

		float yeetageByTimeToAppeal = 0.5f * gravity * (0.875f * 0.875f);

		// Based upon x = Vt
		// t = (1/2) (xdistance / 0.875 (total time simulated))
		float xVel = 1.5f * xDistanceClamped / 1.75f;

		// vel = (d-s)/t
		// vel = (d-s)/(t/2)
		float yVel = (heightOfApex - launchLoc.y - yeetageByTimeToAppeal) / 0.875f;

		BSlimeProjectile behaviour = projectile.GetComponent<BSlimeProjectile>();
		behaviour.handle = Instance.slimeProjectilePool;
		behaviour.rb.velocity = new Vector2(xVel, yVel);
		behaviour.Damage = DesignValues.Slime.Stats.Strength;

		var box = projectile.GetComponentInChildren<Collider2D>();

		// The collider stays off for the first 0.15 s after launch and is switched back on by a
		// delayed callback.
		box.enabled = false;

		BCoroutine.WaitAndPerform(() => { box.enabled = true; }, 0.15f);

		// The projectile grows to scale 2 over half a second while in flight.
		projectile.transform.DOScale(2, 0.5f);

		return projectile;
	}

	static public GameObject CreateTurretProjectile(Vector3 _position, int _dir) {

		GameObject projectile = Instance.turretProjectilePool.Acquire();
		projectile.transform.position = _position;

		BSlimeProjectile behaviour = projectile.GetComponent<BSlimeProjectile>();
		behaviour.handle = Instance.turretProjectilePool;
		// _dir 1 sends the projectile left and -1 sends it right, at speed 15.
		behaviour.rb.velocity = Vector2.left * _dir * 15f;

		Vector3 scale = behaviour.transform.localScale;
		// The new x scale has a size of 1, and its sign is _dir times the old sign.
		scale.x = _dir * Mathf.Sign(scale.x);
		behaviour.transform.localScale = scale;

		behaviour.Damage = 1;

		return projectile;
	}

	/// <summary>
	/// Needs coinDropPool, which exists only with the Pickpocket, GoldDigger or Hack perk equipped.
	/// A count of zero or less spawns nothing.
	/// </summary>
	public static void DropCoinsAtLocation(Vector3 _loc, int _count) {
		for (int i = 0; i < _count; i++) {
			GameObject fx = Instance.coinDropPool.Acquire();
			fx.transform.position = _loc;
			// Translate uses local space by default, moving each coin up 1 and by a random x
			// offset between -1 and 1 from _loc.
			fx.transform.Translate(new Vector3(Random.Range(-1f, 1f), 1f));
		}
	}

	/// <summary>
	/// The shard helper walks these four directions, so each burst spawns exactly four shards.
	/// </summary>
	static readonly Vector2[] directions = new Vector2[] { Vector2.right, Vector2.up, Vector2.left, Vector2.down };

	static void createShardEffect(ObjectPool _pool, Vector3 _position) {
		for (int i = 0; i < directions.Length; i++) {
			var effect = _pool.Acquire();
			effect.transform.position = _position;
			// Rotates each shard so that its local down axis points along its direction of travel,
			// and it moves at speed 30.
			effect.transform.rotation = Quaternion.FromToRotation(Vector2.down, directions[i]);
			BPaintball behaviour = effect.GetComponent<BPaintball>();
			behaviour.handle = _pool;
			behaviour.rb.velocity = 30f * directions[i];
		}
	}

	public static void CreateWallShardEffect(Vector3 _position) {
		createShardEffect(Instance.wallShardPool, _position);
	}

	public static void CreateIceShardEffect(Vector3 _position) {
		createShardEffect(Instance.iceShardPool, _position);
	}

	/// <summary>
	/// _isAlternate picks cardboard over crate in the forest and vase over lobster on the beach,
	/// and is ignored in the junkyard. The pool for the current environment must exist, which needs
	/// the Collateral perk.
	/// </summary>
	public static void CreateBreakableShardEffect(Vector3 _position, bool _isAlternate) {
		ObjectPool shardPool = null;
		switch (EnvironmentManager.CurrentEnvironmentType) {
			case EnvironmentManager.EnvironmentType.Forest:
				shardPool = _isAlternate ? Instance.cardboardShardPool : Instance.crateShardPool;
				break;
			case EnvironmentManager.EnvironmentType.Beach:
				shardPool = _isAlternate ? Instance.vaseShardPool : Instance.lobsterShardPool;
				break;
			case EnvironmentManager.EnvironmentType.Junkyard:
				shardPool = Instance.trashShardPool;
				break;
		}

		createShardEffect(shardPool, _position);
	}

	/// <summary>
	/// Needs the BombPunch perk, because bombExplodePool is only built when that perk is equipped.
	/// </summary>
	public static void MakeExplosion(BBaseEnemyAgent _enemy) {
		GameObject explosion = Instance.bombExplodePool.Acquire();
		explosion.transform.position = _enemy.transform.position;
		BBombExplode fx = explosion.GetComponent<BBombExplode>();
		fx.EnemyHandle = _enemy;
	}
}
